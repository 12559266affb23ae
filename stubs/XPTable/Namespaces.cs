// Stand-in for the XPTable table control library as extended by the maker, written from this program's calls.
namespace XPTable.Editors
{
    /// <summary>
    /// When a cell editor would start. The program's columns are not editable, so it is only stored.
    /// </summary>
    public enum EditStartAction
    {
        Click
    }
}

namespace XPTable.Themes
{
    public enum CheckBoxStates
    {
        UncheckedNormal,
        UncheckedHot,
        UncheckedPressed,
        UncheckedDisabled,
        CheckedNormal,
        CheckedHot,
        CheckedPressed,
        CheckedDisabled,
        MixedNormal,
        MixedHot,
        MixedPressed,
        MixedDisabled
    }
}

// Namespaces the program names in using directives only.
namespace XPTable { }
namespace XPTable.EventArgs { }
namespace XPTable.Exceptions { }
namespace XPTable.Extenders { }
namespace XPTable.Fonts { }
namespace XPTable.IO { }
namespace XPTable.Models.Design { }
namespace XPTable.Probing { }
namespace XPTable.Sorting { }
namespace XPTable.Tabs { }
namespace XPTable.Third_Party { }
namespace XPTable.Win32 { }
