// Part of the stand-in for the Lucy backend: api/transmitter/, api/diaperchange/ and api/product/ (the change indicator).
using System;
using System.Collections.Generic;
using System.Globalization;
using System.Linq;
using System.Text;
using System.Threading.Tasks;
using Microsoft.AspNetCore.Builder;
using Microsoft.AspNetCore.Http;

namespace LucyApi
{
    public static partial class LucyApiServer
    {
        private const int MaxChangeCommentLength = 256;

        private static DiaperChangeDto ChangeOf(LucyStore store, UserAccount viewer, DiaperChangeRecord change)
        {
            return new DiaperChangeDto
            {
                DiaperChangeId = change.Id,
                Timestamp = change.Timestamp,
                Feces = change.Feces,
                Leakage = change.Leakage,
                SkinIrritation = change.SkinIrritation,
                ChangedAbsorbentProduct = change.ChangedAbsorbentProduct,
                ToiletVisit = change.ToiletVisit,
                Comment = change.Comment,
                CreatedDateTime = change.CreatedUtc,
                CreatedAppUserName = change.CreatedById == null ? null : store.NameOf(change.CreatedById, change.CreatedByName),
                IsOwner = (change.ModifiedById ?? change.CreatedById) == viewer.Id,
                ModifiedDateTime = change.ModifiedUtc,
                ModifiedAppUserName = change.ModifiedById == null ? null : store.NameOf(change.ModifiedById, change.ModifiedByName),
                ReportedByChangeIndicator = change.ReportedByChangeIndicator
            };
        }

        private static void CheckChange(LucyStore store, DiaperChangeDto body)
        {
            Require(body.Timestamp != default, "Timestamp is required.");
            Require(body.Timestamp <= store.UtcNow.AddHours(1), "Timestamp lies in the future.");
            Require(body.Feces || body.Leakage || body.SkinIrritation || body.ChangedAbsorbentProduct || body.ToiletVisit, "Select at least one event.");
            Require(body.Comment == null || body.Comment.Length <= MaxChangeCommentLength, $"Comment may have {MaxChangeCommentLength} characters at most.");
        }

        /// <summary>The UTC range of the local calendar month before the current one (the month the report covers).</summary>
        private static (DateTime From, DateTime To, DateTime LocalStart) PreviousMonth(DateTime nowUtc, TimeSpan offset)
        {
            var localNow = nowUtc + offset;
            var localStart = new DateTime(localNow.Year, localNow.Month, 1).AddMonths(-1);
            var from = DateTime.SpecifyKind(localStart - offset, DateTimeKind.Utc);
            var to = DateTime.SpecifyKind(localStart.AddMonths(1) - offset, DateTimeKind.Utc);
            return (from, to, localStart);
        }

        private static IEnumerable<DiaperChangeRecord> ChangesBetween(Family family, DateTime fromUtc, DateTime toUtc)
        {
            return family.DiaperChanges.Where(c => !c.Deleted && c.Timestamp >= fromUtc && c.Timestamp < toUtc);
        }

        private static async Task<IResult> ConnectTransmitter(LucyStore store, ApiCall call)
        {
            var body = await call.Body<ConnectRequest>();
            string code = body.Identifier?.Trim();
            Require(code != null && code.Length == 12 && code.All(char.IsAsciiDigit), "identifier must be the 12 digits of the transmitter code.");
            Require(code[4] != '2', "This is a gateway code, not a transmitter code.");
            lock (store.Sync)
            {
                var family = store.FamilyOf(call.User);
                var holder = store.FamilyWithTransmitter(code);
                if (holder != null && holder != family)
                {
                    return Error(StatusCodes.Status409Conflict, "code_in_use", "This transmitter is connected to another account.");
                }

                if (holder == family)
                {
                    return Ok();
                }

                var now = store.UtcNow;
                family.Transmitter = new TransmitterRecord
                {
                    Code = code,
                    ConnectedUtc = now,
                    StatusChangedUtc = now,
                    GatewayCode = family.Transmitter?.GatewayCode
                };
                family.TransmitterStatusUpdatedUtc = now;
                return Ok();
            }
        }

        private static void MapChangeIndicator(WebApplication app, LucyStore store)
        {
            // ---- api/transmitter/ ----

            Map(app, store, "GET", "api/transmitter/getstatus", true, call =>
            {
                lock (store.Sync)
                {
                    return Done(Json(store.StatusOf(store.FamilyOf(call.User))));
                }
            });

            Map(app, store, "POST", "api/transmitter/connect", true, call => ConnectTransmitter(store, call));

            // The transmitter answers if it is online (simulated hardware, see LucyStore.SetTransmitterOnline).
            Map(app, store, "POST", "api/transmitter/testconnection", true, call =>
            {
                lock (store.Sync)
                {
                    var family = store.FamilyOf(call.User);
                    var transmitter = family.Transmitter;
                    if (transmitter == null)
                    {
                        return Done(Json(false));
                    }

                    var before = store.StatusOf(family).Status;
                    transmitter.LastTestSucceeded = transmitter.Online;
                    var now = store.UtcNow;
                    if (store.StatusOf(family).Status != before)
                    {
                        transmitter.StatusChangedUtc = now;
                    }

                    family.TransmitterStatusUpdatedUtc = now;
                    return Done(Json(transmitter.Online));
                }
            });

            Map(app, store, "POST", "api/transmitter/disconnect", true, call =>
            {
                lock (store.Sync)
                {
                    var family = store.FamilyOf(call.User);
                    if (family.Transmitter != null)
                    {
                        family.Transmitter = null;
                        family.TransmitterStatusUpdatedUtc = store.UtcNow;
                    }

                    return Done(Ok());
                }
            });

            // ---- api/diaperchange/ ----

            Map(app, store, "POST", "api/diaperchange/adddiaperchange", true, async call =>
            {
                var body = await call.Body<DiaperChangeDto>();
                CheckChange(store, body);
                lock (store.Sync)
                {
                    var family = store.FamilyOf(call.User);
                    var change = new DiaperChangeRecord
                    {
                        Id = store.NextItemId(),
                        Timestamp = body.Timestamp,
                        Feces = body.Feces,
                        Leakage = body.Leakage,
                        SkinIrritation = body.SkinIrritation,
                        ChangedAbsorbentProduct = body.ChangedAbsorbentProduct,
                        ToiletVisit = body.ToiletVisit,
                        Comment = body.Comment,
                        CreatedUtc = store.UtcNow,
                        CreatedById = call.User.Id,
                        CreatedByName = call.User.Name
                    };
                    family.DiaperChanges.Add(change);
                    family.DiaperChangeUpdatedUtc = change.CreatedUtc;
                    return Crud(change.Id);
                }
            });

            // Also how a change the indicator detected gets tracked: its time stays, the user becomes its modifier.
            Map(app, store, "PUT", "api/diaperchange/updatediaperchange", true, async call =>
            {
                var body = await call.Body<DiaperChangeDto>();
                CheckChange(store, body);
                lock (store.Sync)
                {
                    var family = store.FamilyOf(call.User);
                    var change = family.DiaperChanges.FirstOrDefault(c => c.Id == body.DiaperChangeId && !c.Deleted);
                    if (change == null)
                    {
                        return Status(StatusCodes.Status404NotFound);
                    }

                    if (!change.ReportedByChangeIndicator)
                    {
                        change.Timestamp = body.Timestamp;
                    }

                    change.Feces = body.Feces;
                    change.Leakage = body.Leakage;
                    change.SkinIrritation = body.SkinIrritation;
                    change.ChangedAbsorbentProduct = change.ReportedByChangeIndicator || body.ChangedAbsorbentProduct;
                    change.ToiletVisit = body.ToiletVisit;
                    change.Comment = body.Comment;
                    change.ModifiedById = call.User.Id;
                    change.ModifiedByName = call.User.Name;
                    change.ModifiedUtc = store.UtcNow;
                    family.DiaperChangeUpdatedUtc = change.ModifiedUtc;
                    return Json(true);
                }
            });

            Map(app, store, "DELETE", "api/diaperchange/deletediaperchange", true, call => Done(SetChangeDeleted(store, call, call.QueryInt("id"), true)));
            Map(app, store, "PUT", "api/diaperchange/restorediaperchange", true, call => Done(SetChangeDeleted(store, call, call.QueryInt("id"), false)));

            // Today's (local) changes that the indicator detected and nobody has tracked yet (Home's intro card, UntrackedChanges).
            Map(app, store, "GET", "api/diaperchange/gettodayschanges", true, call =>
            {
                var offset = call.Offset();
                lock (store.Sync)
                {
                    var from = DateTime.SpecifyKind(LocalDate(store.UtcNow, offset) - offset, DateTimeKind.Utc);
                    var family = store.FamilyOf(call.User);
                    return Done(Json(ChangesBetween(family, from, from.AddDays(1)).Where(c => c.IsUntracked)
                        .OrderByDescending(c => c.Timestamp).Select(c => ChangeOf(store, call.User, c)).ToList()));
                }
            });

            // One week page: the 7 local days from startDate.
            Map(app, store, "GET", "api/diaperchange/getdiaperchanges", true, call =>
            {
                var offset = call.Offset();
                string startText = call.Query("startDate");
                Require(DateTime.TryParseExact(startText, "yyyy-MM-dd", CultureInfo.InvariantCulture, DateTimeStyles.None, out var startDate)
                    || DateTime.TryParse(startText, CultureInfo.InvariantCulture, DateTimeStyles.None, out startDate), "startDate must look like 2024-05-01.");
                lock (store.Sync)
                {
                    var from = DateTime.SpecifyKind(startDate.Date - offset, DateTimeKind.Utc);
                    var family = store.FamilyOf(call.User);
                    return Done(Json(ChangesBetween(family, from, from.AddDays(7))
                        .OrderBy(c => c.Timestamp).ThenBy(c => c.Id).Select(c => ChangeOf(store, call.User, c)).ToList()));
                }
            });

            // Whether there is anything for a monthly report: a change in the previous local calendar month.
            Map(app, store, "GET", "api/diaperchange/hasdiaperchangebeenregistered", true, call =>
            {
                var offset = call.Offset();
                lock (store.Sync)
                {
                    var month = PreviousMonth(store.UtcNow, offset);
                    return Done(Json(ChangesBetween(store.FamilyOf(call.User), month.From, month.To).Any()));
                }
            });

            Map(app, store, "POST", "api/diaperchange/getmonthlyreport", true, async call =>
            {
                var body = await call.Body<MonthlyReportRequest>();
                var offset = ParseOffset(body.TimezoneOffset);
                CultureInfo culture;
                try
                {
                    culture = string.IsNullOrWhiteSpace(body.CultureCode) ? CultureInfo.InvariantCulture : CultureInfo.GetCultureInfo(body.CultureCode.Trim());
                }
                catch (CultureNotFoundException)
                {
                    culture = CultureInfo.InvariantCulture;
                }

                lock (store.Sync)
                {
                    var family = store.FamilyOf(call.User);
                    var month = PreviousMonth(store.UtcNow, offset);
                    var changes = ChangesBetween(family, month.From, month.To).OrderBy(c => c.Timestamp).ToList();
                    string monthName = month.LocalStart.ToString("MMMM yyyy", culture);
                    string subject = $"Lucy monthly report for {monthName}";

                    var text = new StringBuilder();
                    text.Append($"Hello {call.User.Name},\n{subject}" + (family.LovedOne?.Name == null ? string.Empty : $" ({family.LovedOne.Name})") + ".\n");
                    text.Append($"Diaper changes: {changes.Count(c => c.ChangedAbsorbentProduct)} "
                        + $"(detected by the change indicator: {changes.Count(c => c.ReportedByChangeIndicator)}, not tracked: {changes.Count(c => c.IsUntracked)})\n");
                    text.Append($"Leakages: {changes.Count(c => c.Leakage)}, faecal episodes: {changes.Count(c => c.Feces)}, "
                        + $"skin irritations: {changes.Count(c => c.SkinIrritation)}, toilet visits: {changes.Count(c => c.ToiletVisit)}");
                    foreach (var day in changes.GroupBy(c => LocalDate(c.Timestamp, offset)))
                    {
                        text.Append($"\n{day.Key.ToString("d", culture)}: {day.Count()} registration(s)");
                    }

                    store.Send("MonthlyReport", "email", call.User.Email, subject, text.ToString(), null, call.User.Id);
                    return Ok();
                }
            });

            // ---- api/product/ ----

            Map(app, store, "GET", "api/product/getproducts", true, call => Done(Json(store.ReferenceData.Markets)));

            Map(app, store, "GET", "api/product/getproduct", true, call =>
            {
                lock (store.Sync)
                {
                    var product = store.FamilyOf(call.User).Product;
                    return Done(product == null ? Status(StatusCodes.Status404NotFound) : Json(product));
                }
            });

            // The chosen size (EcpProductId) must be in the catalogue; what is stored comes from the catalogue.
            Map(app, store, "POST", "api/product/setproduct", true, async call =>
            {
                var body = await call.Body<IncontinenceProductDto>();
                var match = store.ReferenceData.Markets
                    .SelectMany(m => m.ProductFamilies.SelectMany(f => f.Products.SelectMany(p => p.Sizes.Select(s => (Market: m, Family: f, Product: p, Size: s)))))
                    .FirstOrDefault(x => x.Size.Id == body.EcpProductId);
                Require(match.Size != null, $"Unknown product size id {body.EcpProductId}.");
                lock (store.Sync)
                {
                    var family = store.FamilyOf(call.User);
                    family.Product = new IncontinenceProductDto
                    {
                        ProductId = store.NextItemId(),
                        MarketCode = match.Market.Code,
                        Family = match.Family.Name,
                        Name = match.Product.Name,
                        Size = match.Size.Name,
                        StripLength = match.Size.Strip,
                        ThresholdCategory = match.Size.ThresholdCategory,
                        PadType = match.Product.PadType,
                        EcpProductId = match.Size.Id
                    };
                    family.TransmitterStatusUpdatedUtc = store.UtcNow;
                    return Json(family.Product.ProductId);
                }
            });

            Map(app, store, "DELETE", "api/product/deleteproduct", true, call =>
            {
                int id = call.QueryInt("id");
                lock (store.Sync)
                {
                    var family = store.FamilyOf(call.User);
                    if (family.Product == null || family.Product.ProductId != id)
                    {
                        return Done(Status(StatusCodes.Status404NotFound));
                    }

                    family.Product = null;
                    family.TransmitterStatusUpdatedUtc = store.UtcNow;
                    return Done(Ok());
                }
            });

            // ---- api/device/: the transmitter's own calls (the hardware, not the app, so no bearer token) ----

            Map(app, store, "POST", "api/device/reading", false, call => Device(call, code =>
            {
                Require(Enum.TryParse(call.Query("reading"), true, out TransmitterStatus reading), "reading must be a status, e.g. Dry, SomeUrine or Wet.");
                try
                {
                    return store.ReportTransmitterReading(code, reading, Flag(call, "batteryFlat"));
                }
                catch (ArgumentException ex)
                {
                    throw new BadRequestException(ex.Message);
                }
            }));

            Map(app, store, "POST", "api/device/online", false, call => Device(call, code =>
                store.SetTransmitterOnline(code, Flag(call, "online") ?? throw new BadRequestException("online (true or false) is required."))));

            Map(app, store, "POST", "api/device/change", false, call => Device(call, code =>
            {
                Require(DateTime.TryParse(call.Query("time"), CultureInfo.InvariantCulture, DateTimeStyles.None, out var time), "time must be a date and time, e.g. 2026-12-11T10:30.");
                return store.RecordIndicatorChange(code, time) != null;
            }));
        }

        /// <summary>A call of the transmitter named by "transmitter" (its 12 digits): 404 when no family has it.</summary>
        private static Task<IResult> Device(ApiCall call, Func<string, bool> report)
        {
            string code = call.Query("transmitter")?.Trim();
            Require(!string.IsNullOrEmpty(code), "transmitter (its 12 digits) is required.");
            return Done(report(code) ? Ok() : Error(StatusCodes.Status404NotFound, "not_found", "No family has this transmitter."));
        }

        private static bool? Flag(ApiCall call, string name)
        {
            string value = call.Query(name);
            if (value == null)
            {
                return null;
            }

            Require(bool.TryParse(value, out bool flag), $"{name} must be true or false.");
            return flag;
        }

        private static IResult SetChangeDeleted(LucyStore store, ApiCall call, int id, bool deleted)
        {
            lock (store.Sync)
            {
                var family = store.FamilyOf(call.User);
                var change = family.DiaperChanges.FirstOrDefault(c => c.Id == id);
                if (change == null)
                {
                    return Status(StatusCodes.Status404NotFound);
                }

                change.Deleted = deleted;
                family.DiaperChangeUpdatedUtc = store.UtcNow;
                return Ok();
            }
        }
    }
}
