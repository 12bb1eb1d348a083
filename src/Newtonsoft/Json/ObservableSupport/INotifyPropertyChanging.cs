using System.ComponentModel;

namespace Newtonsoft.Json.ObservableSupport
{
	/// <summary>
	/// The PropertyChanging event is raised when a property value is about to be changed.
	/// </summary>
	public interface INotifyPropertyChanging
	{
		/// <summary>
		/// Occurs when a property value is about to be changed.
		/// </summary>
		event PropertyChangingEventHandler PropertyChanging;
	}
}
