//------------------------------------------------------------------
//
// File: SimpleTap.cs
//
// Contents: Stand-in for the maker's CommLibs.SimpleTap localized strings,
//           which can't be had.
//
//------------------------------------------------------------------
namespace CommLibs.SimpleTap
{
    using System.Globalization;
    using System.Reflection;
    using System.Resources;
    using System.Runtime.CompilerServices;

    /// <summary>
    /// The localized strings of the assembly that created it, in its StringTables.StringTable.
    /// </summary>
    public class NlsData
    {
        private readonly ResourceManager strings;

        [MethodImpl(MethodImplOptions.NoInlining)]
        public NlsData()
        {
            Assembly owner = Assembly.GetCallingAssembly();
            strings = new ResourceManager(owner.GetName().Name + ".StringTables.StringTable", owner);
        }

        public string this[string id]
        {
            get { return strings.GetString(id, CultureInfo.CurrentUICulture); }
        }
    }
}
