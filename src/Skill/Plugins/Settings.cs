/*
 * Base for named settings groups that read and write through an ISettingsStream, by default the
 * shared SettingsManager asset. GetSettings finds every public non-abstract subclass in the loaded
 * assemblies by reflection, creates one of each, and caches the array for later calls.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Reflection;
using UnityEngine;

namespace Skill.Plugins
{
    public abstract class Settings
    {
        private ISettingsStream _Stream;
        private static Settings[] _Settings;

        public abstract string Name { get; }

        protected Settings()
        {
        }

        public ISettingsStream Stream
        {
            get
            {
                // Resolved on first use and then kept, so all instances end up on the same
                // SettingsManager.Instance.
                if(_Stream == null)
                {
                    _Stream = SettingsManager.Instance;
                }

                return _Stream;
            }
        }

        public static Settings[] GetSettings()
        {
            // Built only once, so assemblies loaded after the first call are not scanned.
            // Type.IsPublic is false for nested types, so a subclass declared inside another class
            // is skipped.
            if(_Settings == null)
            {                
                List<Settings> settings = new List<Settings>();
                
                Type type = typeof(Settings);

                foreach (Assembly assembly in AppDomain.CurrentDomain.GetAssemblies())
                {
                    foreach (Type item in assembly.GetTypes())
                    {
                        if (item.IsPublic && (item.Attributes & TypeAttributes.Abstract) != TypeAttributes.Abstract)
                        {
                            if (item.IsSubclassOf(type))
                            {
                                try
                                {
                                    // Each type needs a public parameterless constructor. A type
                                    // that throws is logged and left out of the array.
                                    var plugin = Activator.CreateInstance(item) as Settings;
                                    if (plugin != null)
                                    {
                                        settings.Add(plugin);
                                    }
                                }
                                catch (Exception ex)
                                {
                                    Debug.LogException(ex);
                                }
                            }
                        }
                    } 
                }

                _Settings = settings.ToArray();
                settings.Clear();
            }

            return _Settings;
        }

        public virtual bool HasProperties
        {
            get
            {
                return true;
            }
        }
    }
}
