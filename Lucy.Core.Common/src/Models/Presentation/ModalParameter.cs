namespace Lucy.Core.Common.Models.Presentation
{
    /// <summary>
    /// What a modal edits: the item, the item as it was, and whether it is an existing item.
    /// </summary>
    public class ModalParameter<T>
    {
        /// <summary>
        /// isEdit defaults to false, so the item is taken as new unless stated otherwise.
        /// </summary>
        public ModalParameter(T payload, T originalPayload, bool isEdit = false)
        {
            Payload = payload;
            OriginalPayload = originalPayload;
            IsEditMode = isEdit;
        }

        public T Payload { get; }

        public T OriginalPayload { get; }

        public bool IsEditMode { get; }
    }
}
