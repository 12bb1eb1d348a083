/*
 * Passes setup and show/hide requests on to Facade: Setup calls Facade.OnApplicationStart, and
 * Init, Show and Hide each write a debug log line first.
 */
using MelreDor;

public class CrossPromo : SingleMasterBehaviour<CrossPromo>
{
    public override void Init()
    {
        DebugUtil.Log("CrossPromo -> Init()");
    }

    public override void Setup()
    {
        Facade.OnApplicationStart();
    }

    public void Hide()
    {
        DebugUtil.Log("CrossPromo -> Hide()");
        Facade.HideGUI(false);
    }

    public void Show()
    {
        DebugUtil.Log("CrossPromo -> Show()");
        Facade.ShowGUI(true, false);
    }
}
