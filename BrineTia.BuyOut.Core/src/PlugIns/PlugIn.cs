using System;

namespace BrineTia.BuyOut.Core.PlugIns
{
    /// <summary>
    /// One plug-in type found in a plug-in assembly. Each CreateInstance gives a new instance.
    /// </summary>
    public class PlugIn<T> where T : PlugInBase
    {
        private Type mType;

        public PlugIn(Type type, string assembly)
        {
            mType = type;
            Assembly = assembly;

            T instance = CreateInstance();
            TypeGUID = instance.TypeGUID;
            Name = instance.Name;
        }

        /// <summary>
        /// The full path of the assembly holding the plug-in.
        /// </summary>
        public string Assembly { get; private set; }

        public string TypeGUID { get; private set; }

        public string Name { get; private set; }

        public T CreateInstance()
        {
            return (T)Activator.CreateInstance(mType);
        }

        public override string ToString()
        {
            return Name;
        }
    }
}
