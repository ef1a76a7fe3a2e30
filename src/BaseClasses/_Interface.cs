/*
 * Internal contracts for settings pages (validate, detect changes, save, load), find boxes (open a
 * search window, map a chosen row to code and name, look a name up by code) and find windows
 * (return the picked row or table).
 */
using System.Windows;
using System.Data;
using MjLib.DB;

namespace ELVONIX.BaseClasses
{
    interface IPreferences
    {
        bool IsValid();
        bool IsChanged();
        void Save();
        void LoadSettings();
    }

    interface IFindBox
    {
        Window GetFindWindow(object _parms);
        FindWindowParamsBase GetFindParams();
        void SetFindedData(out string _code, out string _name, DataRow _dtRow);
        string GetNameByCode(string _code, Database _db);
    }

    interface IFindWindow
    {
        DataRow GetResultRow();
        DataTable GetResultTable();
    }
}
