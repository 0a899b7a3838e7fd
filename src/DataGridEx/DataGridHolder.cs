/*
 * Two callback types for editing: one takes an object, one a row index.
 */
#region Imports

using System;
using System.Windows.Forms;
using ME.Settings;
using ME.DB;
using ME.Misc;


#endregion

namespace ME.DataGridEx
{
    public delegate void EditFunction(Object obj);
    public delegate void EditRow(int nRow);
}
