using System.ComponentModel;

namespace Newtonsoft.Json.ObservableSupport
{
    /// <summary>
    /// Represents the method that will handle the PropertyChanging event raised when a property is changed on a component.
    /// </summary>
    /// <param name="sender"></param>
    /// <param name="e"></param>
    public delegate void PropertyChangingEventHandler(object sender,
                                                      PropertyChangingEventArgs e);
}
