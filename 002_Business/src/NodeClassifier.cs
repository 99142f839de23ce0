/*
 * Sorts the nodes that an XPath query selects from an XML document into separate lists by a
 * normalized attribute value. The constructor first fills five lookup dictionaries and then
 * installs seven empty lists through the setter methods. Only after that does it walk the selected
 * nodes, because the loop reads both the dictionaries and the lists. For each node, the attribute
 * text is upper-cased and trimmed, tested against a prefix, then looked up in the primary,
 * secondary, tertiary, extended and reserved tables in that order. The first match decides the
 * node's list, and anything left over goes to DefaultNodes.
 */
using System;
using System.Collections.Generic;
using System.Xml;
using Prototype.Business.Model.Lib;


/// <summary>
/// Classification happens only in the constructor, so each instance holds the result for the one
/// document it was built with; callers read the lists afterwards through the getter methods.
/// </summary>
internal sealed class NodeClassifier
{

    #region Properties

    /// <summary>
    /// Backing fields for the seven result lists, hidden from the debugger's variable view by
    /// DebuggerBrowsableState.Never; they start as null, and the constructor sets each to an empty
    /// list before any node is added.
    /// </summary>
    [System.Diagnostics.DebuggerBrowsable(System.Diagnostics.DebuggerBrowsableState.Never)]
    private List<System.Xml.XmlNode> _PrimaryNodes = null;
    [System.Diagnostics.DebuggerBrowsable(System.Diagnostics.DebuggerBrowsableState.Never)]
    private List<System.Xml.XmlNode> _SecondaryNodes = null;
    [System.Diagnostics.DebuggerBrowsable(System.Diagnostics.DebuggerBrowsableState.Never)]
    private List<System.Xml.XmlNode> _ExtendedNodes = null;
    [System.Diagnostics.DebuggerBrowsable(System.Diagnostics.DebuggerBrowsableState.Never)]
    private List<System.Xml.XmlNode> _PrefixNodes = null;
    /// <summary>
    /// The only list fed from two places: the fallback at the end of the loop and the two primary
    /// values singled out in the constructor.
    /// </summary>
    [System.Diagnostics.DebuggerBrowsable(System.Diagnostics.DebuggerBrowsableState.Never)]
    private List<System.Xml.XmlNode> _DefaultNodes = null;
    [System.Diagnostics.DebuggerBrowsable(System.Diagnostics.DebuggerBrowsableState.Never)]
    private List<System.Xml.XmlNode> _TertiaryNodes = null;
    [System.Diagnostics.DebuggerBrowsable(System.Diagnostics.DebuggerBrowsableState.Never)]
    private List<System.Xml.XmlNode> _ReservedNodes = null;

    #endregion

    #region Dictionary
    /// <summary>
    /// These tables are used only as sets of keys: every value added is string.Empty, and the
    /// classifier only ever calls ContainsKey on them.
    /// </summary>
    private System.Collections.Generic.Dictionary<string, string> _Reserved_Command = null;
    private System.Collections.Generic.Dictionary<string, string> _Primary_Command = null;
    private System.Collections.Generic.Dictionary<string, string> _Secondary_Command = null;
    private System.Collections.Generic.Dictionary<string, string> _Extended_Command = null;
    private System.Collections.Generic.Dictionary<string, string> _Tertiary_Command = null;
    #endregion

    //建構子
    /// <summary>
    /// 產生符合的 XMLNode
    /// </summary>
    public NodeClassifier(SequenceRunner runner, System.Xml.XmlDocument doc)
    {
        // The tables must exist before the loop below, since each lookup there calls ContainsKey
        // on them and a null field would throw; the order of these five calls among themselves
        // does not change any result.
        Init_Primary_Command_Dictionary();
        Init_Secondary_Command_Dictionary();
        Init_Extended_Command_Dictionary();
        Init_Tertiary_Command_Dictionary();
        Init_Reserved_Command_Dictionary();

        // Installs fresh empty lists through the setters; the loop adds through the getters, so
        // leaving out any of these lines would make that getter return null and the first Add to
        // it would throw.
        PrimaryNodes(new List<System.Xml.XmlNode>());
        SecondaryNodes(new List<System.Xml.XmlNode>());
        PrefixNodes(new List<System.Xml.XmlNode>());
        DefaultNodes(new List<System.Xml.XmlNode>());
        ExtendedNodes(new List<System.Xml.XmlNode>());
        TertiaryNodes(new List<System.Xml.XmlNode>());
        ReservedNodes(new List<System.Xml.XmlNode>());

        // XmlDocument.SelectNodes returns matches in document order, so each result list keeps the
        // nodes in the order they appear in the document; if nothing matches, the loop does not
        // run and all seven lists stay empty.
        System.Xml.XmlNodeList lst = doc.SelectNodes(StringTable.zd(1595413191));
        // Each node is handled on its own, so its category depends only on its own attribute value
        // and not on the nodes around it.
        for (int i = 0; i < lst.Count; i++)
        {
            System.Xml.XmlNode node = lst[i];
            // This is the value that decides the category; the next line calls ToUpper on it
            // directly, so a non-null string is expected here for every selected node.
            string com = Prototype.Business.Model.Lib.XMLQuery.GetAttribute(node, StringTable.zd(1595425052));
            // Normalizes case and surrounding whitespace, for example "  ab " becomes "AB". The
            // tables use the default case-sensitive comparer, so a key can only ever match if it
            // is stored in this upper-case, trimmed form.
            com = com.ToUpper().Trim();
            // The prefix test runs before every table lookup, so a value that starts with this
            // prefix lands in PrefixNodes even if it also equals a key in one of the tables.
            if (com.StartsWith(StringTable.zd(1595442661)))
            {
                PrefixNodes().Add(node);
                continue;
            }

            // A value present in more than one table is placed by the first table checked, in the
            // order primary, secondary, tertiary, extended, reserved; the continue statements stop
            // the search at the first hit.
            if (_Primary_Command.ContainsKey(com))
            {
                PrimaryNodes().Add(node);
                // The arguments of these two comparisons are also added in
                // Init_Primary_Command_Dictionary, so a node matching either goes to DefaultNodes
                // as well as PrimaryNodes; this is the only branch that puts one node into more
                // than one list.
                if (TextOption.TextEquals(com, StringTable.zd(1595442586)))
                {
                    DefaultNodes().Add(node);
                }
                if (TextOption.TextEquals(com, StringTable.zd(1595442574)))
                {
                    DefaultNodes().Add(node);
                }
                // Without this continue, a primary match, including one just copied to
                // DefaultNodes, would be tested against the later tables and could be added to
                // DefaultNodes again by the fallback at the end of the loop.
                continue;
            }
            // Reached only when the value has neither the prefix nor a primary key.
            if (_Secondary_Command.ContainsKey(com))
            {
                SecondaryNodes().Add(node);
                continue;
            }
            // Tertiary is checked before Extended, although the init calls list them the other way
            // round; if a key ever sits in both tables, the node goes to TertiaryNodes.
            if (_Tertiary_Command.ContainsKey(com))
            {
                TertiaryNodes().Add(node);
                continue;
            }
            // Reached only after the prefix test and the primary, secondary and tertiary lookups
            // have all missed.
            if (_Extended_Command.ContainsKey(com))
            {
                ExtendedNodes().Add(node);
                continue;
            }
            // Last table consulted; a miss here sends the node to the fallback below.
            if (_Reserved_Command.ContainsKey(com))
            {
                ReservedNodes().Add(node);
                continue;
            }
            // Fallback for any value that has no prefix and matches no table, such as an
            // unexpected or misspelled attribute value; these nodes share DefaultNodes with the
            // two primary values handled above.
            DefaultNodes().Add(node);
        }
    }

    #region Properties Methods

    /// <summary>
    /// The getter and setter pairs are plain methods, not C# properties. Each getter returns the
    /// stored list itself, not a copy, so a caller that adds or removes nodes changes what every
    /// other caller sees.
    /// </summary>
    public System.Collections.Generic.List<System.Xml.XmlNode> PrimaryNodes()
    {
        return _PrimaryNodes;
    }
    /// <summary>
    /// Replaces the list reference outright, with no copy and no null check; passing null makes the
    /// matching getter return null from then on.
    /// </summary>
    public void PrimaryNodes(System.Collections.Generic.List<System.Xml.XmlNode> value)
    {
        _PrimaryNodes = value;
    }

    /// <summary>
    /// Holds nodes whose value matched the secondary table.
    /// </summary>
    public System.Collections.Generic.List<System.Xml.XmlNode> SecondaryNodes()
    {
        return _SecondaryNodes;
    }
    public void SecondaryNodes(System.Collections.Generic.List<System.Xml.XmlNode> value)
    {
        _SecondaryNodes = value;
    }

    /// <summary>
    /// Holds nodes whose value matched the extended table and none of the tables checked before it.
    /// </summary>
    public System.Collections.Generic.List<System.Xml.XmlNode> ExtendedNodes()
    {
        return _ExtendedNodes;
    }
    public void ExtendedNodes(System.Collections.Generic.List<System.Xml.XmlNode> value)
    {
        _ExtendedNodes = value;
    }

    /// <summary>
    /// Holds nodes whose value starts with the prefix, whatever the rest of the value is.
    /// </summary>
    public System.Collections.Generic.List<System.Xml.XmlNode> PrefixNodes()
    {
        return _PrefixNodes;
    }
    public void PrefixNodes(System.Collections.Generic.List<System.Xml.XmlNode> value)
    {
        _PrefixNodes = value;
    }

    /// <summary>
    /// Holds unmatched nodes plus the two primary values that the constructor also copies here.
    /// </summary>
    public System.Collections.Generic.List<System.Xml.XmlNode> DefaultNodes()
    {
        return _DefaultNodes;
    }
    public void DefaultNodes(System.Collections.Generic.List<System.Xml.XmlNode> value)
    {
        _DefaultNodes = value;
    }

    /// <summary>
    /// Holds nodes whose value matched the tertiary table but not the primary or secondary one.
    /// </summary>
    public System.Collections.Generic.List<System.Xml.XmlNode> TertiaryNodes()
    {
        return _TertiaryNodes;
    }
    public void TertiaryNodes(System.Collections.Generic.List<System.Xml.XmlNode> value)
    {
        _TertiaryNodes = value;
    }

    /// <summary>
    /// Holds nodes matched only by the reserved table.
    /// </summary>
    public System.Collections.Generic.List<System.Xml.XmlNode> ReservedNodes()
    {
        return _ReservedNodes;
    }
    public void ReservedNodes(System.Collections.Generic.List<System.Xml.XmlNode> value)
    {
        _ReservedNodes = value;
    }

    #endregion

    #region init Command Dictionary

    /// <summary>
    /// Fills the primary table with 50 keys. Dictionary.Add throws ArgumentException on a key that
    /// is already present, so a repeated key in this list would make the constructor fail rather
    /// than be ignored.
    /// </summary>
    private void Init_Primary_Command_Dictionary()
    {
        // Assigns a new Dictionary each time this runs, so calling it again would discard the
        // earlier keys instead of merging them.
        _Primary_Command = new System.Collections.Generic.Dictionary<string, string>();
        _Primary_Command.Add(StringTable.zd(1595442594), string.Empty);
        _Primary_Command.Add(StringTable.zd(1595442518), string.Empty);
        _Primary_Command.Add(StringTable.zd(1595442506), string.Empty);
        _Primary_Command.Add(StringTable.zd(1595442558), string.Empty);
        _Primary_Command.Add(StringTable.zd(1595442450), string.Empty);
        _Primary_Command.Add(StringTable.zd(1595442438), string.Empty);
        _Primary_Command.Add(StringTable.zd(1595442490), string.Empty);
        _Primary_Command.Add(StringTable.zd(1595442478), string.Empty);
        _Primary_Command.Add(StringTable.zd(1595442882), string.Empty);
        _Primary_Command.Add(StringTable.zd(1595442934), string.Empty);
        _Primary_Command.Add(StringTable.zd(1595442922), string.Empty);
        _Primary_Command.Add(StringTable.zd(1595442846), string.Empty);
        // The constructor's first DefaultNodes check uses this same argument, so nodes matching it
        // go to both PrimaryNodes and DefaultNodes.
        _Primary_Command.Add(StringTable.zd(1595442586), string.Empty);
        _Primary_Command.Add(StringTable.zd(1595442866), string.Empty);
        _Primary_Command.Add(StringTable.zd(1595442854), string.Empty);
        _Primary_Command.Add(StringTable.zd(1595442778), string.Empty);
        _Primary_Command.Add(StringTable.zd(1595442766), string.Empty);
        _Primary_Command.Add(StringTable.zd(1595442786), string.Empty);
        _Primary_Command.Add(StringTable.zd(1595442710), string.Empty);
        _Primary_Command.Add(StringTable.zd(1595442698), string.Empty);
        _Primary_Command.Add(StringTable.zd(1595442750), string.Empty);
        _Primary_Command.Add(StringTable.zd(1595443154), string.Empty);
        _Primary_Command.Add(StringTable.zd(1595443142), string.Empty);
        _Primary_Command.Add(StringTable.zd(1595443194), string.Empty);
        // The constructor's second DefaultNodes check uses this same argument, giving it the same
        // double placement.
        _Primary_Command.Add(StringTable.zd(1595442574), string.Empty);
        _Primary_Command.Add(StringTable.zd(1595443182), string.Empty);
        _Primary_Command.Add(StringTable.zd(1595443074), string.Empty);
        _Primary_Command.Add(StringTable.zd(1595443126), string.Empty);
        _Primary_Command.Add(StringTable.zd(1595443114), string.Empty);
        _Primary_Command.Add(StringTable.zd(1595443038), string.Empty);
        _Primary_Command.Add(StringTable.zd(1595443058), string.Empty);
        _Primary_Command.Add(StringTable.zd(1595443046), string.Empty);
        _Primary_Command.Add(StringTable.zd(1595442970), string.Empty);
        _Primary_Command.Add(StringTable.zd(1595442958), string.Empty);
        _Primary_Command.Add(StringTable.zd(1595442978), string.Empty);
        _Primary_Command.Add(StringTable.zd(1595441366), string.Empty);
        _Primary_Command.Add(StringTable.zd(1595441354), string.Empty);
        _Primary_Command.Add(StringTable.zd(1595441406), string.Empty);
        _Primary_Command.Add(StringTable.zd(1595441298), string.Empty);
        _Primary_Command.Add(StringTable.zd(1595441286), string.Empty);
        _Primary_Command.Add(StringTable.zd(1595441338), string.Empty);
        _Primary_Command.Add(StringTable.zd(1595441326), string.Empty);
        _Primary_Command.Add(StringTable.zd(1595441218), string.Empty);
        _Primary_Command.Add(StringTable.zd(1595441270), string.Empty);
        _Primary_Command.Add(StringTable.zd(1595441258), string.Empty);
        _Primary_Command.Add(StringTable.zd(1595441182), string.Empty);
        _Primary_Command.Add(StringTable.zd(1595441202), string.Empty);
        _Primary_Command.Add(StringTable.zd(1595441190), string.Empty);
        _Primary_Command.Add(StringTable.zd(1595441626), string.Empty);
        _Primary_Command.Add(StringTable.zd(1595441614), string.Empty);
    }

    /// <summary>
    /// Fills the secondary table with 4 keys. Duplicates throw only within one table; a key
    /// repeated across tables is accepted and resolved by the constructor's lookup order.
    /// </summary>
    private void Init_Secondary_Command_Dictionary()
    {
        _Secondary_Command = new System.Collections.Generic.Dictionary<string, string>();
        _Secondary_Command.Add(StringTable.zd(1595441634), string.Empty);
        _Secondary_Command.Add(StringTable.zd(1595441558), string.Empty);
        _Secondary_Command.Add(StringTable.zd(1595441546), string.Empty);
        _Secondary_Command.Add(StringTable.zd(1595441598), string.Empty);
    }

    /// <summary>
    /// Fills the tertiary table with 9 keys; during classification this table is checked before the
    /// extended one.
    /// </summary>
    private void Init_Tertiary_Command_Dictionary()
    {
        _Tertiary_Command = new System.Collections.Generic.Dictionary<string, string>();
        _Tertiary_Command.Add(StringTable.zd(1595441490), string.Empty);
        _Tertiary_Command.Add(StringTable.zd(1595441478), string.Empty);
        _Tertiary_Command.Add(StringTable.zd(1595441530), string.Empty);
        _Tertiary_Command.Add(StringTable.zd(1595441518), string.Empty);
        _Tertiary_Command.Add(StringTable.zd(1595441410), string.Empty);
        _Tertiary_Command.Add(StringTable.zd(1595441462), string.Empty);
        _Tertiary_Command.Add(StringTable.zd(1595441450), string.Empty);
        _Tertiary_Command.Add(StringTable.zd(1595441886), string.Empty);
        _Tertiary_Command.Add(StringTable.zd(1595441906), string.Empty);
    }

    /// <summary>
    /// Fills the extended table with 121 keys, the largest of the five; it is consulted only after
    /// the primary, secondary and tertiary lookups miss.
    /// </summary>
    private void Init_Extended_Command_Dictionary()
    {
        _Extended_Command = new System.Collections.Generic.Dictionary<string, string>();
        _Extended_Command.Add(StringTable.zd(1595441894), string.Empty);
        _Extended_Command.Add(StringTable.zd(1595441818), string.Empty);
        _Extended_Command.Add(StringTable.zd(1595441806), string.Empty);
        _Extended_Command.Add(StringTable.zd(1595441826), string.Empty);
        _Extended_Command.Add(StringTable.zd(1595441750), string.Empty);
        _Extended_Command.Add(StringTable.zd(1595441738), string.Empty);
        _Extended_Command.Add(StringTable.zd(1595441790), string.Empty);
        _Extended_Command.Add(StringTable.zd(1595441682), string.Empty);
        _Extended_Command.Add(StringTable.zd(1595441670), string.Empty);
        _Extended_Command.Add(StringTable.zd(1595441722), string.Empty);
        _Extended_Command.Add(StringTable.zd(1595441710), string.Empty);
        _Extended_Command.Add(StringTable.zd(1595442114), string.Empty);
        _Extended_Command.Add(StringTable.zd(1595442166), string.Empty);
        _Extended_Command.Add(StringTable.zd(1595442154), string.Empty);
        _Extended_Command.Add(StringTable.zd(1595442078), string.Empty);
        _Extended_Command.Add(StringTable.zd(1595442098), string.Empty);
        _Extended_Command.Add(StringTable.zd(1595442086), string.Empty);
        _Extended_Command.Add(StringTable.zd(1595442010), string.Empty);
        _Extended_Command.Add(StringTable.zd(1595441998), string.Empty);
        _Extended_Command.Add(StringTable.zd(1595442018), string.Empty);
        _Extended_Command.Add(StringTable.zd(1595441942), string.Empty);
        _Extended_Command.Add(StringTable.zd(1595441930), string.Empty);
        _Extended_Command.Add(StringTable.zd(1595441982), string.Empty);
        _Extended_Command.Add(StringTable.zd(1595448530), string.Empty);
        _Extended_Command.Add(StringTable.zd(1595448518), string.Empty);
        _Extended_Command.Add(StringTable.zd(1595448570), string.Empty);
        _Extended_Command.Add(StringTable.zd(1595448558), string.Empty);
        _Extended_Command.Add(StringTable.zd(1595448450), string.Empty);
        _Extended_Command.Add(StringTable.zd(1595448502), string.Empty);
        _Extended_Command.Add(StringTable.zd(1595448490), string.Empty);
        _Extended_Command.Add(StringTable.zd(1595448414), string.Empty);
        _Extended_Command.Add(StringTable.zd(1595448434), string.Empty);
        _Extended_Command.Add(StringTable.zd(1595448422), string.Empty);
        _Extended_Command.Add(StringTable.zd(1595448346), string.Empty);
        _Extended_Command.Add(StringTable.zd(1595448334), string.Empty);
        _Extended_Command.Add(StringTable.zd(1595448354), string.Empty);
        _Extended_Command.Add(StringTable.zd(1595448790), string.Empty);
        _Extended_Command.Add(StringTable.zd(1595448778), string.Empty);
        _Extended_Command.Add(StringTable.zd(1595448830), string.Empty);
        _Extended_Command.Add(StringTable.zd(1595448722), string.Empty);
        _Extended_Command.Add(StringTable.zd(1595448710), string.Empty);
        _Extended_Command.Add(StringTable.zd(1595448762), string.Empty);
        _Extended_Command.Add(StringTable.zd(1595448750), string.Empty);
        _Extended_Command.Add(StringTable.zd(1595448642), string.Empty);
        _Extended_Command.Add(StringTable.zd(1595448694), string.Empty);
        _Extended_Command.Add(StringTable.zd(1595448682), string.Empty);
        _Extended_Command.Add(StringTable.zd(1595448606), string.Empty);
        _Extended_Command.Add(StringTable.zd(1595448626), string.Empty);
        _Extended_Command.Add(StringTable.zd(1595448614), string.Empty);
        _Extended_Command.Add(StringTable.zd(1595449050), string.Empty);
        _Extended_Command.Add(StringTable.zd(1595449038), string.Empty);
        _Extended_Command.Add(StringTable.zd(1595449058), string.Empty);
        _Extended_Command.Add(StringTable.zd(1595448982), string.Empty);
        _Extended_Command.Add(StringTable.zd(1595448970), string.Empty);
        _Extended_Command.Add(StringTable.zd(1595449022), string.Empty);
        _Extended_Command.Add(StringTable.zd(1595448914), string.Empty);
        _Extended_Command.Add(StringTable.zd(1595448902), string.Empty);
        _Extended_Command.Add(StringTable.zd(1595448954), string.Empty);
        _Extended_Command.Add(StringTable.zd(1595448942), string.Empty);
        _Extended_Command.Add(StringTable.zd(1595448834), string.Empty);
        _Extended_Command.Add(StringTable.zd(1595448886), string.Empty);
        _Extended_Command.Add(StringTable.zd(1595448874), string.Empty);
        _Extended_Command.Add(StringTable.zd(1595449310), string.Empty);
        _Extended_Command.Add(StringTable.zd(1595449330), string.Empty);
        _Extended_Command.Add(StringTable.zd(1595449318), string.Empty);
        _Extended_Command.Add(StringTable.zd(1595449242), string.Empty);
        _Extended_Command.Add(StringTable.zd(1595449230), string.Empty);
        _Extended_Command.Add(StringTable.zd(1595449250), string.Empty);
        _Extended_Command.Add(StringTable.zd(1595449174), string.Empty);
        _Extended_Command.Add(StringTable.zd(1595449162), string.Empty);
        _Extended_Command.Add(StringTable.zd(1595449214), string.Empty);
        _Extended_Command.Add(StringTable.zd(1595449106), string.Empty);
        _Extended_Command.Add(StringTable.zd(1595449094), string.Empty);
        _Extended_Command.Add(StringTable.zd(1595449146), string.Empty);
        _Extended_Command.Add(StringTable.zd(1595449134), string.Empty);
        _Extended_Command.Add(StringTable.zd(1595447490), string.Empty);
        _Extended_Command.Add(StringTable.zd(1595447542), string.Empty);
        _Extended_Command.Add(StringTable.zd(1595447530), string.Empty);
        _Extended_Command.Add(StringTable.zd(1595447454), string.Empty);
        _Extended_Command.Add(StringTable.zd(1595447474), string.Empty);
        _Extended_Command.Add(StringTable.zd(1595447462), string.Empty);
        _Extended_Command.Add(StringTable.zd(1595447386), string.Empty);
        _Extended_Command.Add(StringTable.zd(1595447374), string.Empty);
        _Extended_Command.Add(StringTable.zd(1595447394), string.Empty);
        _Extended_Command.Add(StringTable.zd(1595447318), string.Empty);
        _Extended_Command.Add(StringTable.zd(1595447306), string.Empty);
        _Extended_Command.Add(StringTable.zd(1595447358), string.Empty);
        _Extended_Command.Add(StringTable.zd(1595447762), string.Empty);
        _Extended_Command.Add(StringTable.zd(1595447750), string.Empty);
        _Extended_Command.Add(StringTable.zd(1595447802), string.Empty);
        _Extended_Command.Add(StringTable.zd(1595447790), string.Empty);
        _Extended_Command.Add(StringTable.zd(1595447682), string.Empty);
        _Extended_Command.Add(StringTable.zd(1595447734), string.Empty);
        _Extended_Command.Add(StringTable.zd(1595447722), string.Empty);
        _Extended_Command.Add(StringTable.zd(1595447646), string.Empty);
        _Extended_Command.Add(StringTable.zd(1595447666), string.Empty);
        _Extended_Command.Add(StringTable.zd(1595447654), string.Empty);
        _Extended_Command.Add(StringTable.zd(1595447578), string.Empty);
        _Extended_Command.Add(StringTable.zd(1595447566), string.Empty);
        _Extended_Command.Add(StringTable.zd(1595447586), string.Empty);
        _Extended_Command.Add(StringTable.zd(1595448022), string.Empty);
        _Extended_Command.Add(StringTable.zd(1595448010), string.Empty);
        _Extended_Command.Add(StringTable.zd(1595448062), string.Empty);
        _Extended_Command.Add(StringTable.zd(1595447954), string.Empty);
        _Extended_Command.Add(StringTable.zd(1595447942), string.Empty);
        _Extended_Command.Add(StringTable.zd(1595447994), string.Empty);
        _Extended_Command.Add(StringTable.zd(1595447982), string.Empty);
        _Extended_Command.Add(StringTable.zd(1595447874), string.Empty);
        _Extended_Command.Add(StringTable.zd(1595447926), string.Empty);
        _Extended_Command.Add(StringTable.zd(1595447914), string.Empty);
        _Extended_Command.Add(StringTable.zd(1595447838), string.Empty);
        _Extended_Command.Add(StringTable.zd(1595447858), string.Empty);
        _Extended_Command.Add(StringTable.zd(1595447846), string.Empty);
        _Extended_Command.Add(StringTable.zd(1595448282), string.Empty);
        _Extended_Command.Add(StringTable.zd(1595448270), string.Empty);
        _Extended_Command.Add(StringTable.zd(1595448290), string.Empty);
        _Extended_Command.Add(StringTable.zd(1595448214), string.Empty);
        _Extended_Command.Add(StringTable.zd(1595448202), string.Empty);
        _Extended_Command.Add(StringTable.zd(1595448254), string.Empty);
        _Extended_Command.Add(StringTable.zd(1595448146), string.Empty);
        _Extended_Command.Add(StringTable.zd(1595448134), string.Empty);
    }

    /// <summary>
    /// Fills the reserved table with 42 keys; this table is consulted last, and a value that misses
    /// here falls through to DefaultNodes.
    /// </summary>
    private void Init_Reserved_Command_Dictionary()
    {
        _Reserved_Command = new System.Collections.Generic.Dictionary<string, string>();
        _Reserved_Command.Add(StringTable.zd(1595448186), string.Empty);
        _Reserved_Command.Add(StringTable.zd(1595448174), string.Empty);
        _Reserved_Command.Add(StringTable.zd(1595448066), string.Empty);
        _Reserved_Command.Add(StringTable.zd(1595448118), string.Empty);
        _Reserved_Command.Add(StringTable.zd(1595448106), string.Empty);
        _Reserved_Command.Add(StringTable.zd(1595446494), string.Empty);
        _Reserved_Command.Add(StringTable.zd(1595446514), string.Empty);
        _Reserved_Command.Add(StringTable.zd(1595446502), string.Empty);
        _Reserved_Command.Add(StringTable.zd(1595446426), string.Empty);
        _Reserved_Command.Add(StringTable.zd(1595446414), string.Empty);
        _Reserved_Command.Add(StringTable.zd(1595446434), string.Empty);
        _Reserved_Command.Add(StringTable.zd(1595446358), string.Empty);
        _Reserved_Command.Add(StringTable.zd(1595446346), string.Empty);
        _Reserved_Command.Add(StringTable.zd(1595446398), string.Empty);
        _Reserved_Command.Add(StringTable.zd(1595446290), string.Empty);
        _Reserved_Command.Add(StringTable.zd(1595446278), string.Empty);
        _Reserved_Command.Add(StringTable.zd(1595446330), string.Empty);
        _Reserved_Command.Add(StringTable.zd(1595446318), string.Empty);
        _Reserved_Command.Add(StringTable.zd(1595446722), string.Empty);
        _Reserved_Command.Add(StringTable.zd(1595446774), string.Empty);
        _Reserved_Command.Add(StringTable.zd(1595446762), string.Empty);
        _Reserved_Command.Add(StringTable.zd(1595446686), string.Empty);
        _Reserved_Command.Add(StringTable.zd(1595446706), string.Empty);
        _Reserved_Command.Add(StringTable.zd(1595446698), string.Empty);
        _Reserved_Command.Add(StringTable.zd(1595446622), string.Empty);
        _Reserved_Command.Add(StringTable.zd(1595446642), string.Empty);
        _Reserved_Command.Add(StringTable.zd(1595446630), string.Empty);
        _Reserved_Command.Add(StringTable.zd(1595446554), string.Empty);
        _Reserved_Command.Add(StringTable.zd(1595446542), string.Empty);
        _Reserved_Command.Add(StringTable.zd(1595446562), string.Empty);
        _Reserved_Command.Add(StringTable.zd(1595446998), string.Empty);
        _Reserved_Command.Add(StringTable.zd(1595446986), string.Empty);
        _Reserved_Command.Add(StringTable.zd(1595447038), string.Empty);
        _Reserved_Command.Add(StringTable.zd(1595446930), string.Empty);
        _Reserved_Command.Add(StringTable.zd(1595446918), string.Empty);
        _Reserved_Command.Add(StringTable.zd(1595446970), string.Empty);
        _Reserved_Command.Add(StringTable.zd(1595446958), string.Empty);
        _Reserved_Command.Add(StringTable.zd(1595446850), string.Empty);
        _Reserved_Command.Add(StringTable.zd(1595446902), string.Empty);
        _Reserved_Command.Add(StringTable.zd(1595446890), string.Empty);
        _Reserved_Command.Add(StringTable.zd(1595446814), string.Empty);
        _Reserved_Command.Add(StringTable.zd(1595446834), string.Empty);
    }
    #endregion
}
