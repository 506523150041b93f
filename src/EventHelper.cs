using System;
using System.ComponentModel;
using System.Reflection;

namespace Drarivan.ImagXpressSdk
{
    /// <summary>
    /// Detaches every handler from the events of an object being disposed.
    /// </summary>
    internal static class EventHelper
    {
        private const BindingFlags InstanceFields =
            BindingFlags.Instance | BindingFlags.NonPublic | BindingFlags.Public | BindingFlags.DeclaredOnly;

        /// <summary>
        /// Clears the delegate fields that back the object's events, in its class and each base
        /// class, and the Component event list that holds the rest.
        /// </summary>
        internal static void RemoveAllEventHandlers(object target)
        {
            if (target == null)
            {
                return;
            }

            for (Type type = target.GetType(); type != null; type = type.BaseType)
            {
                foreach (EventInfo eventInfo in type.GetEvents(InstanceFields))
                {
                    foreach (FieldInfo field in type.GetFields(InstanceFields))
                    {
                        if (field.FieldType == eventInfo.EventHandlerType)
                        {
                            field.SetValue(target, null);
                        }
                    }
                }
            }

            Component component = target as Component;
            if (component != null)
            {
                PropertyInfo events = typeof(Component).GetProperty("Events", BindingFlags.Instance | BindingFlags.NonPublic);
                EventHandlerList list = (EventHandlerList)events.GetValue(component, null);
                list.Dispose();
            }
        }
    }
}
