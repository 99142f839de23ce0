/*
 * Holds the state shared by the new-sequence dialogs for one response. The constructor takes a
 * ResponseReader, a list of sequences and two identifiers, reads two attributes from the reader
 * and creates empty item collections. It then builds the first two dialogs, each given this host.
 * SelectStepDialog picks a third step dialog from a lowercased sequence name, and
 * ReadNodeAttributes turns an XML attribute value into a list of strings. EnsureLoaded asks the
 * user to confirm once and records the answer in IsLoaded, and CloseDialogs closes the open
 * dialogs only after that confirmation.
 */
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Windows;
using Prototype;
using Prototype.Business.Model.Lib;
using Prototype.Business.Model.Transport;

#region Script Sequences
/// <summary>
/// Shared host passed into each sequence dialog; the dialogs read and write its public fields and
/// collections.
/// </summary>
public sealed class SequenceHost
{
    public ResponseReader Reader = null;
    public string Key = string.Empty;
    public string Identifier = null;
    public string Code = null;
    public string Summary = null;
    public string Tag = null;
    public bool IsLoaded = false;
    public DlgNewSequence SequenceDialog = null;
    public DlgNewSequenceStep2 SequenceStep2Dialog = null;
    public Window StepDialog = null;

    ObservableCollection<MenuNode> _ColumnItems = null;
    ObservableCollection<MenuNode> _SecondaryItems = null;
    ObservableCollection<MenuNode> _PrimaryItems = null;
    ObservableCollection<MenuNode> _DefaultItems = null;
    public ObservableCollection<SequenceInfo> Groups = null;
    public ObservableCollection<GalenicItem> GroupItems = null;
    public ObservableCollection<ProductRecord> StepItems = null;
    public ObservableCollection<EntryItem> EntryItems = null;
    ObservableCollection<MenuNode> _FilteredItems = null;
    /// <summary>
    /// ciu_ac is stored as Key and ciu_dm as Identifier; Code and Summary come from attributes of
    /// the reader, so rdr must not be null.
    /// </summary>
    public SequenceHost(ResponseReader rdr, ObservableCollection<SequenceInfo> seqs, string ciu_ac, string ciu_dm)
    {
        Reader = rdr;
        IsLoaded = false;
        Key = ciu_ac;
        Identifier = ciu_dm;
        Code = rdr.GetAttributeValue(StringTable.aip(-20665343));
        Summary = rdr.GetAttributeValue(StringTable.aip(-20678926));

        _PrimaryItems = new ObservableCollection<MenuNode>();
        // Each collection starts empty before any dialog is built, so the dialogs created at the
        // end can use them at once.
        SetDefaultItems(new ObservableCollection<MenuNode>());
        SetSecondaryItems(new ObservableCollection<MenuNode>());
        SetColumnItems(new ObservableCollection<MenuNode>());
        _FilteredItems = new ObservableCollection<MenuNode>();
        // The SetEntryItems overloads assign different fields by element type: GalenicItem goes to
        // GroupItems, ProductRecord to StepItems, EntryItem to EntryItems and MenuNode to the
        // filtered items.
        SetEntryItems(new ObservableCollection<GalenicItem>());
        Groups = seqs;
        SetEntryItems(new ObservableCollection<ProductRecord>());
        SetEntryItems(new ObservableCollection<EntryItem>());

        // Dialogs are built last, after every field they might read has been set.
        SequenceDialog = new DlgNewSequence(this);
        SequenceStep2Dialog = new DlgNewSequenceStep2(this);
    }

    public ObservableCollection<EntryItem> GetEntryItems()
    {
        return EntryItems;
    }

    public void SetEntryItems(ObservableCollection<EntryItem> items)
    {
        EntryItems = items;
    }

    public ObservableCollection<ProductRecord> GetStepItems()
    {
        return StepItems;
    }

    public void SetEntryItems(ObservableCollection<ProductRecord> items)
    {
        StepItems = items;
    }

    public ObservableCollection<GalenicItem> GetGroupItems()
    {
        return GroupItems;
    }

    public void SetEntryItems(ObservableCollection<GalenicItem> items)
    {
        GroupItems = items;
    }

    public ObservableCollection<MenuNode> GetFilteredItems()
    {
        return _FilteredItems;
    }

    public void SetEntryItems(ObservableCollection<MenuNode> items)
    {
        _FilteredItems = items;
    }

    public ObservableCollection<MenuNode> GetColumnItems()
    {
        return _ColumnItems;
    }

    public void SetColumnItems(ObservableCollection<MenuNode> items)
    {
        _ColumnItems = items;
    }

    public ObservableCollection<MenuNode> GetSecondaryItems()
    {
        return _SecondaryItems;
    }

    public void SetSecondaryItems(ObservableCollection<MenuNode> items)
    {
        _SecondaryItems = items;
    }

    public ObservableCollection<MenuNode> GetPrimaryItems()
    {
        return _PrimaryItems;
    }

    public void SetPrimaryItems(ObservableCollection<MenuNode> items)
    {
        _PrimaryItems = items;
    }

    public ObservableCollection<MenuNode> GetDefaultItems()
    {
        return _DefaultItems;
    }

    public void SetDefaultItems(ObservableCollection<MenuNode> items)
    {
        _DefaultItems = items;
    }

    /// <summary>
    /// Chooses the step dialog by matching a prefix of the lowercased name and then a substring
    /// within it; the table strings are compared case-sensitively against that lowercased name.
    /// StepDialog is not cleared first, so a name that matches no branch keeps the previous dialog
    /// and shows the error only if that dialog was null.
    /// </summary>
    public void SelectStepDialog(string name)
    {
        name = name.ToLower();

        if (name.StartsWith(StringTable.aip(-20663528)))
        {
            if (name.Contains(StringTable.aip(-20692045)))
                StepDialog = null; // no US 2.01 step dialog in this code: shown as unsupported below
            else if (name.Contains(StringTable.aip(-20691794)))
                StepDialog = new DlgNewSequenceStep3US33(this);
        }
        else if (name.StartsWith(StringTable.aip(-20661056)))
        {
            if (name.Contains(StringTable.aip(-20690137)))
                StepDialog = new DlgNewSequenceStep3CA22(this);
        }
        else if (name.StartsWith(StringTable.aip(-20678941)))
        {
            if (name.Contains(StringTable.aip(-20691419)))
                StepDialog = new DlgNewSequenceStep3ZA21(this);
        }
        else if (name.StartsWith(StringTable.aip(-20678956)))
        {
            if (name.Contains(StringTable.aip(-20689692)))
                StepDialog = new DlgNewSequenceStep3CH13(this);
        }
        else if (name.StartsWith(StringTable.aip(-20661047)))
        {
            if (name.Contains(StringTable.aip(-20690476)))
                StepDialog = new DlgNewSequenceStep3AU31(this);
            else if (name.Contains(StringTable.aip(-20662934)))
                StepDialog = new DlgNewSequenceStep3AU30(this);
        }
        else if (name.StartsWith(StringTable.aip(-20678947)))
        {
            if (name.Contains(StringTable.aip(-20692255)))
                StepDialog = null; // no GCC 1.1 step dialog in this code: shown as unsupported below
        }
        else if (name.StartsWith(StringTable.aip(-20678970)))
        {
            if (name.Contains(StringTable.aip(-20688999)))
                StepDialog = new DlgNewSequenceStep3EU301(this);
        }

        // Reached after every branch; an error message is shown whenever no dialog ends up
        // assigned.
        if (StepDialog == null)
            MessageDialog.ShowError(StringTable.aip(-20678961));
    }

    #region GROUPS ..................................................
    /// <summary>
    /// Reads the attribute named by id as XML text, parses it with XmlDocument.LoadXml (malformed
    /// text throws XmlException) and returns one string per direct child of the root element, in
    /// document order, taken from the same attribute on each child.
    /// </summary>
    public List<string> ReadNodeAttributes(string id)
    {
        List<string> lst = new List<string>();
        string x = Reader.GetAttributeValue(id);
        System.Xml.XmlDocument xml = new System.Xml.XmlDocument();
        xml.LoadXml(x);

        for (int i = 0; i < xml.DocumentElement.ChildNodes.Count; i++)
        {
            System.Xml.XmlNode node = xml.DocumentElement.ChildNodes[i];
            string text = XMLQuery.GetAttribute(node, StringTable.aip(-20645730));
            lst.Add(text);
        }
        return lst;
    }
    #endregion
    #region W1 ..................................................

    /// <summary>
    /// Returns true once the user has agreed. A "no" leaves IsLoaded false and returns false, so
    /// the next call asks again; after a "yes" it returns true without asking.
    /// </summary>
    public bool EnsureLoaded()
    {
        bool bResult = false;

        if (IsLoaded == false)
        {
            string message = StringTable.aip(-20678894);
            bResult = MessageDialog.ConfirmYesNo(message);
            if (bResult == true)
                IsLoaded = true;
        }
        else
        {
            bResult = true;
        }

        return bResult;
    }

    /// <summary>
    /// Closes the two sequence dialogs and the chosen step dialog, but only once EnsureLoaded has
    /// set IsLoaded; before that the call does nothing.
    /// </summary>
    public void CloseDialogs()
    {
        if (IsLoaded == true)
        {
            if (SequenceDialog != null)
                SequenceDialog.Close();

            if (SequenceStep2Dialog != null)
                SequenceStep2Dialog.Close();

            if (StepDialog != null)
                StepDialog.Close();
        }
    }
    #endregion
}
#endregion
