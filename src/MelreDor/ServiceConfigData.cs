/*
 * A container for a list of App entries; the list is null until something assigns it.
 */
using System.Collections.Generic;

namespace MelreDor
{
    public class ServiceConfigData
    {
        public List<App> Apps { get; set; }
    }
}
