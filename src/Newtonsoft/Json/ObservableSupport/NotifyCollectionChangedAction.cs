using System.Collections.Specialized;

namespace Newtonsoft.Json.ObservableSupport
{
    /// <summary>
    /// Specifies the type of change being reported by <see cref="NotifyCollectionChangedEventArgs"/>.
    /// </summary>
    public enum NotifyCollectionChangedAction
    {
        /// <summary>
        /// Indicates that items were added to the collection.
        /// </summary>
        Add,

        /// <summary>
        /// Indicates that items were removed from the collection.
        /// </summary>
        Remove,
        
        /// <summary>
        /// Indicates that the contents of the collection have been replaced.
        /// </summary>
        Replace,

        /// <summary>
        /// Indicates that the position of an item in the collection has changed.
        /// </summary>
        Move,
        
        /// <summary>
        /// Indicates that the contents of the collection have been cleared.
        /// </summary>
        Reset
    }
}
