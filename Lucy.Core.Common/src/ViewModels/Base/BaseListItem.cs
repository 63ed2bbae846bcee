/*
 * Wraps a model item for display, copying its Id, owner flag and Text when it is constructed.
 * Subclasses supply Name and DateText, which the delete dialog reads.
 */
namespace Lucy.Core.Common.ViewModels.Base
{
    public abstract class BaseListItem<T> : MvvmCross.ViewModels.MvxNotifyPropertyChanged where T : Models.BaseItemModel
    {
        public BaseListItem(T item)
        {
            // The item must not be null, because the following lines read its members.
            Item = item;
            Id = Item.Id;
            IsOwner = item.IsItemOwner;
            Text = Item.Text;
        }

        public int Id { get; }
        public abstract string Name { get; }
        public abstract string DateText { get; }

        private string _text;
        public string Text
        {
            get => _text;
            // Text can change after construction, and the change does not reach Item.
            set => SetProperty(ref _text, value);
        }
        
        public T Item { get; }
        public bool IsOwner { get; }
    }
}
