namespace Newtonsoft.Json.ObservableSupport
{
    /// <summary>
    /// Represents the method that handles the CollectionChanged event.
    /// </summary>
    /// <param name="sender"></param>
    /// <param name="e"></param>
    public delegate void NotifyCollectionChangedEventHandler(object sender,
                                                             NotifyCollectionChangedEventArgs e);
}
