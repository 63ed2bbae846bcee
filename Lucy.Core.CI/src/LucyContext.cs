/*
 * Holds shared state for the change-indicator flow: transmitter and gateway codes, account and
 * onboarding flags, user id, selected product, family members and loved one. Assigning a different
 * TransmitterCode raises TransmitterCodeUpdated so listeners can refresh, and
 * ChangeIndicatorAvailable is derived from that code. IsLoggingOut reports the flag that
 * CreateLogoutContext sets and hands back as an IDisposable.
 */
using Braritra.Shared.Utilities;
using Lucy.Core.CI.Models;
using Lucy.Core.Common.Models.Family;
using Lucy.Core.Common.Models.LovedOne;
using System;
using System.Collections.Generic;

namespace Lucy.Core.CI
{
    public class LucyContext
    {
        public LucyContext()
        {
        }

        private string _transmitterCode;
        public string TransmitterCode
        {
            get
            {
                return _transmitterCode;
            }
            set
            {
                // The value is stored and the event raised only on a real change, so assigning the
                // same code twice notifies no one.
                if (_transmitterCode != value)
                {
                    _transmitterCode = value;
                    TransmitterCodeUpdated?.Invoke(this, EventArgs.Empty);
                }
            }
        }

        public event EventHandler TransmitterCodeUpdated;

        public string GatewayCode { get; set; }

        /// <summary>
        /// True for any non-empty code; both null and empty mean no change indicator is connected.
        /// </summary>
        public bool ChangeIndicatorAvailable => !String.IsNullOrEmpty(TransmitterCode);
        public bool IsNewAccount { get; set; }

        public bool HasJoinedFamily { get; set; }
        public bool CiFlowCompleted { get; set; }

        public bool HasSelectedProduct { get; set; }
        
        public int UserId { get; set; }

        public bool IsLoggingOut => _isLoggingOutFlag.IsSet;

        public IncontinenceProduct IncontinenceProduct { get; set; }
        
        public IList<FamilyMember> FamilyMembers { get; set; }

        public LovedOneModel LovedOne { get; set; }

        public bool IsSettingUpChangeIndicator { get; set; }

        private readonly DisposableFlag _isLoggingOutFlag = new DisposableFlag();
        public IDisposable CreateLogoutContext()
        {
            return _isLoggingOutFlag.Set();
        }
    }
}
