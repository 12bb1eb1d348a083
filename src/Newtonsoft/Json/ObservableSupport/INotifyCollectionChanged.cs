namespace Newtonsoft.Json.ObservableSupport
{
    /// <summary>
    /// Represents the interface for collections that notitify listeners of changes.
    /// </summary>
    public interface INotifyCollectionChanged
    {
        /// <summary>
        /// Occurs when the collection is changed.
        /// </summary>
        event NotifyCollectionChangedEventHandler CollectionChanged;
    }
}
