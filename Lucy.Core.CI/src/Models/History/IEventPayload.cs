namespace Lucy.Core.CI.Models.History
{
    /// <summary>
    /// The details of a history event: a note or a transmitter event.
    /// </summary>
    public interface IEventPayload
    {
    }
}
