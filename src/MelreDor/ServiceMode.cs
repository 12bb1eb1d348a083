/*
 * Local is the sole member of the services' mode.
 */
namespace MelreDor
{
    public enum ServiceMode
    {
        Local
    }
}
