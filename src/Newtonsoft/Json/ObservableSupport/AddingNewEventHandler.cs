namespace Newtonsoft.Json.ObservableSupport
{
    /// <summary>
    /// Represents the method that will handle the adding new item event.
    /// </summary>
    /// <param name="sender"></param>
    /// <param name="e"></param>
    public delegate void AddingNewEventHandler(object sender, AddingNewEventArgs e);
}
