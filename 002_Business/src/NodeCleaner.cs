/*
 * Merges the element tree of a backbone XmlDocument into the datastore's template document. Merge
 * stores the backbone and walks both trees from their document elements. Each backbone child is
 * either appended through AppendKeyedNode (one special element name), merged recursively into a
 * template child found by FindMatchingNode, or imported whole and placed in sorted position by
 * InsertSorted. The datastore's NodeIndex is shared state: appended special elements are added to
 * it by uid, and inserted subtrees register their special descendants through RegisterNodes. The
 * datastore's Lookup table is built lazily from the backbone's content kind, so the backbone must
 * be set before any sorted insert.
 */
using System;
using System.Collections.Generic;
using System.Xml;
using Prototype.Business.Model.Lib;

internal sealed class NodeCleaner : IDisposable
{
    /// <summary>
    /// Supplies the template document and the shared NodeIndex and Lookup tables; set by the
    /// constructor and cleared by Dispose.
    /// </summary>
    private DatastoreManager datastore;
    /// <summary>
    /// EnsureLookup reads this backbone's content kind, so it must be set before InsertSorted runs.
    /// </summary>
    private BackboneProcessor backbone;

    public NodeCleaner(DatastoreManager data)
    {
        this.SetDatastore(data);
    }

    private DatastoreManager GetDatastore()
    {
        return this.datastore;
    }

    private void SetDatastore(DatastoreManager data)
    {
        this.datastore = data;
    }

    private BackboneProcessor GetBackbone()
    {
        return this.backbone;
    }

    private void SetBackbone(BackboneProcessor value)
    {
        this.backbone = value;
    }

    /// <summary>
    /// The helper is stored before the walk so EnsureLookup can read it. When the backbone document
    /// is null nothing is merged, but the helper stays stored.
    /// </summary>
    public void Merge(BackboneProcessor helper)
    {
        this.SetBackbone(helper);

        XmlDocument current = this.GetDatastore().GetTemplateDocument();
        XmlDocument last = helper.GetBackboneDocument();

        XmlNode cnode = current.DocumentElement;
        if (last != null)
        {
            XmlNode lnode = last.DocumentElement;
            this.MergeChildren(cnode, lnode, 0);
        }
    }

    /// <summary>
    /// Comment and text nodes are skipped. Matched elements recurse, so only unmatched subtrees are
    /// copied. depth grows on each recursion but is not otherwise read here.
    /// </summary>
    public void MergeChildren(XmlNode cnode, XmlNode lnode, int depth)
    {
        for (int i = 0; i < lnode.ChildNodes.Count; i++)
        {
            XmlNode n = lnode.ChildNodes[i];

            if (XMLQuery.IsCommentOrTextNode(n))
            {
                continue;
            }

            // Elements with this name are never matched against existing nodes; each one is added
            // as a new node.
            if (TextOption.TextEquals(n.Name, StringTable.zd(1595418675)))
            {
                this.AppendKeyedNode(cnode, n);
                continue;
            }

            // With no match the whole subtree is new, so it is imported at once instead of being
            // walked.
            XmlNode c = this.FindMatchingNode(cnode, n);
            if (c == null)
            {
                this.InsertSorted(cnode, n);
                continue;
            }

            this.MergeChildren(c, n, depth + 1);
        }
    }

    /// <summary>
    /// If cnode's last child has a different name, before ends at the first child of the trailing
    /// run of other elements, so n lands right after the last special element. For example,
    /// children [K, K, X, Y] give before = X, and n goes between K and X. If no child has the
    /// special name, n goes first.
    /// </summary>
    private void AppendKeyedNode(XmlNode cnode, XmlNode n)
    {
        // The deep import copies n's subtree into cnode's document; attributes are set on this
        // copy, and the copy is what gets indexed.
        n = cnode.OwnerDocument.ImportNode(n, true);
        XmlNode before = null;
        if (cnode.ChildNodes.Count > 0)
        {
            XmlNode last = cnode.ChildNodes[cnode.ChildNodes.Count - 1];
            bool lastIsNotKeyed = !TextOption.TextEquals(last.Name, StringTable.zd(1595418675));
            if (lastIsNotKeyed)
            {
                for (int i = cnode.ChildNodes.Count - 1; i >= 0; i--)
                {
                    XmlNode item = cnode.ChildNodes[i];
                    if (TextOption.TextEquals(item.Name, StringTable.zd(1595418675)))
                    {
                        break;
                    }

                    before = item;
                }
            }
        }

        XmlNode parent = null;
        string add = XMLQuery.GetAttribute(n, StringTable.zd(1595419064));
        // One value of this attribute skips grouping; any other value, including none, looks up a
        // group key.
        bool mayBeGrouped = !TextOption.TextEquals(add, StringTable.zd(1595416781));
        if (mayBeGrouped)
        {
            // The group key is derived from the url attribute; when that url can't be parsed, no
            // group attribute is written.
            if (n.Attributes.GetNamedItem(StringTable.zd(1595426441)) == null)
            {
                NodeCleaner.SetNodeKey(n);
            }

            string group_name = XMLQuery.GetAttribute(n, StringTable.zd(1595426441));
            // Trimming and lower-casing match the form SetNodeKey writes.
            group_name = group_name.Trim().ToLower();
            // NodeIndex is the same table that is filled by uid below, so a hit means a node
            // registered under this key becomes n's parent.
            if (this.GetDatastore().NodeIndex.ContainsKey(group_name))
            {
                parent = this.GetDatastore().NodeIndex[group_name];
                // Which flag attributes are set depends on the add value; for the second value n
                // itself is flagged as well.
                bool ok5 = TextOption.TextEquals(add, StringTable.zd(1595426484));
                if (ok5)
                {
                    XMLQuery.SetAttribute(parent, StringTable.zd(1595426470), StringTable.zd(1595419531));
                    XMLQuery.SetAttribute(parent, StringTable.zd(1595426477), StringTable.zd(1595419531));
                }
                else
                {
                    if (TextOption.TextEquals(add, StringTable.zd(1595418969)))
                    {
                        XMLQuery.SetAttribute(parent, StringTable.zd(1595426470), StringTable.zd(1595419531));
                        XMLQuery.SetAttribute(n, StringTable.zd(1595426470), StringTable.zd(1595419531));
                        XMLQuery.SetAttribute(parent, StringTable.zd(1595426393), StringTable.zd(1595419531));
                    }
                }
            }
            else
            {
                // With no group parent found, n stays under cnode and gets this marker attribute.
                XMLQuery.SetAttribute(n, StringTable.zd(1595426373), StringTable.zd(1595419531));

                if (TextOption.TextEquals(add, StringTable.zd(1595418969)))
                {
                    XMLQuery.SetAttribute(n, StringTable.zd(1595426470), StringTable.zd(1595419531));
                }
            }
        }

        // n is indexed by uid whether or not it was grouped, so later nodes whose group key equals
        // this uid are placed under it.
        string uid = XMLQuery.GetAttribute(n, StringTable.zd(1595423835));
        this.GetDatastore().NodeIndex.Add(uid, n);

        // Grouped nodes are appended at the end of their parent, and before is ignored.
        if (parent == null)
        {
            if (before == null)
            {
                cnode.AppendChild(n);
            }
            else
            {
                cnode.InsertBefore(n, before);
            }
        }
        else
        {
            parent.AppendChild(n);
        }
    }

    /// <summary>
    /// The key is the tab_dir prefix, then a separator, then an extra segment only when TryParseUrl
    /// reports config as false, then the text after the last separator. The result is trimmed and
    /// lower-cased. Nothing is written when parsing fails.
    /// </summary>
    internal static void SetNodeKey(XmlNode cnode)
    {
        string url = XMLQuery.GetAttribute(cnode, StringTable.zd(1595423956));
        bool config = true;
        string tab_dir, key;
        if (NodeCleaner.TryParseUrl(url, out config, out tab_dir, out key))
        {
            string group_key = tab_dir + StringTable.zd(1595422447);

            if (!config)
            {
                group_key += StringTable.zd(1595426416);
            }

            group_key += key;
            group_key = group_key.Trim().ToLower();
            XMLQuery.SetAttribute(cnode, StringTable.zd(1595426441), group_key);
        }
    }

    /// <summary>
    /// Sort names are element names mapped through Lookup when they have an entry. For one element
    /// name with a given attribute value, another attribute's value is used instead, for n and for
    /// every sibling.
    /// </summary>
    private void InsertSorted(XmlNode cnode, XmlNode n)
    {
        // Lookup has to exist before the name mapping; building it reads the backbone that Merge
        // set.
        this.EnsureLookup();
        n = cnode.OwnerDocument.ImportNode(n, true);

        string ned = n.Name;
        if (this.GetDatastore().Lookup.ContainsKey(ned))
        {
            ned = this.GetDatastore().Lookup[ned];
        }

        bool sortByAttribute = TextOption.TextEquals(n.Name, StringTable.zd(1595423905)) && TextOption.TextEquals(XMLQuery.GetAttribute(n, StringTable.zd(1595426430)), StringTable.zd(1595426404));
        if (sortByAttribute)
        {
            ned = XMLQuery.GetAttribute(n, StringTable.zd(1595426412));
        }

        // Only a strictly greater name stops the scan, so n goes after siblings with an equal sort
        // name. For example, siblings a, b, b, c and n with b give pre = c.
        XmlNode pre = null;
        for (int i = 0; i < cnode.ChildNodes.Count; i++)
        {
            string peured = cnode.ChildNodes[i].Name;
            if (this.GetDatastore().Lookup.ContainsKey(peured))
            {
                peured = this.GetDatastore().Lookup[peured];
            }

            if (sortByAttribute)
            {
                peured = XMLQuery.GetAttribute(cnode.ChildNodes[i], StringTable.zd(1595426412));
            }

            if (StringLogicalComparer.Compare(peured, ned) > 0)
            {
                pre = cnode.ChildNodes[i];
                break;
            }
        }

        // Registers the imported subtree's special elements in NodeIndex before the subtree is
        // attached.
        this.RegisterNodes(n);

        if (pre == null)
        {
            cnode.AppendChild(n);
        }
        else
        {
            cnode.InsertBefore(n, pre);
        }
    }

    /// <summary>
    /// With a uid, the match is by element name plus uid, or by uid alone across any name when n
    /// also has the second attribute checked here. Without a uid, the match is cnode's single child
    /// of the same name. A match may also get one attribute copied from n.
    /// </summary>
    private XmlNode FindMatchingNode(XmlNode cnode, XmlNode n)
    {
        XmlNode node = null;
        if (n.Attributes.GetNamedItem(StringTable.zd(1595423835)) != null)
        {
            string uid = XMLQuery.GetAttribute(n, StringTable.zd(1595423835));

            if (n.Attributes.GetNamedItem(StringTable.zd(1595426328)) == null)
            {
                node = XMLQuery.GetSingleChildWithAttribute(cnode, n.Name, StringTable.zd(1595423835), uid);
            }
            else
            {
                node = XMLQuery.GetSingleChildWithAttribute(cnode, StringTable.zd(1595423835), uid);
            }

            this.CopyFieldAttribute(n, node);
        }
        else
        {
            node = XMLQuery.GetSingleChild(cnode, n.Name);
        }

        return node;
    }

    /// <summary>
    /// The attribute is copied only for the attribute-sorted element kind or for uid-only matches.
    /// A null on either side, as when no match was found, does nothing.
    /// </summary>
    private void CopyFieldAttribute(XmlNode s, XmlNode d)
    {
        if (d == null || s == null)
        {
            return;
        }

        bool sortByAttribute = TextOption.TextEquals(s.Name, StringTable.zd(1595423905)) && TextOption.TextEquals(XMLQuery.GetAttribute(s, StringTable.zd(1595426430)), StringTable.zd(1595426404));
        bool matchesByUidOnly = s.Attributes.GetNamedItem(StringTable.zd(1595426328)) != null;
        if (sortByAttribute || matchesByUidOnly)
        {
            string value = XMLQuery.GetAttribute(s, StringTable.zd(1595423874));

            XMLQuery.SetAttribute(d, StringTable.zd(1595423874), value);
        }
    }

    /// <summary>
    /// The table is built once per datastore, so later merges reuse it even with a backbone of
    /// another content kind. Nine entries are always added, plus up to three that depend on the
    /// content kind.
    /// </summary>
    private void EnsureLookup()
    {
        if (this.GetDatastore().Lookup == null)
        {
            Dictionary<string, string> dic = new Dictionary<string, string>();
            this.GetDatastore().Lookup = dic;

            dic.Add(StringTable.zd(1595426315), StringTable.zd(1595426339));
            dic.Add(StringTable.zd(1595426777), StringTable.zd(1595426805));
            dic.Add(StringTable.zd(1595426711), StringTable.zd(1595426701));
            dic.Add(StringTable.zd(1595426729), StringTable.zd(1595426625));
            dic.Add(StringTable.zd(1595426687), StringTable.zd(1595426589));
            dic.Add(StringTable.zd(1595426593), StringTable.zd(1595424989));
            dic.Add(StringTable.zd(1595425023), StringTable.zd(1595424917));
            dic.Add(StringTable.zd(1595424945), StringTable.zd(1595424937));
            dic.Add(StringTable.zd(1595424839), StringTable.zd(1595424869));

            if (TextOption.TextEquals(this.GetBackbone().GetContentKind(), StringTable.zd(1595437367)))
            {
                dic.Add(StringTable.zd(1595424777), StringTable.zd(1595424828));
                dic.Add(StringTable.zd(1595424810), StringTable.zd(1595425246));
                dic.Add(StringTable.zd(1595425220), StringTable.zd(1595425277));
            }

            if (TextOption.TextEquals(this.GetBackbone().GetContentKind(), StringTable.zd(1595437778)))
            {
                dic.Add(StringTable.zd(1595425259), StringTable.zd(1595424828));
                dic.Add(StringTable.zd(1595425220), StringTable.zd(1595425246));
            }
        }
    }

    /// <summary>
    /// An exception, as from a null value or a cleaned string shorter than four characters, is
    /// swallowed and makes the method return false.
    /// </summary>
    private static bool TryParseUrl(string value, out bool config, out string tab_dir, out string key)
    {
        bool ok = false;
        tab_dir = null;
        key = null;
        config = true;
        try
        {
            // Backslashes become forward slashes so both path styles split the same way.
            value = value.Replace('\\', '/');
            int left = value.LastIndexOf(StringTable.zd(1595425152));
            // A separator at index 0 fails this test, so a value such as "/abc" returns false.
            if (left > 0)
            {
                config = value.ToLower().IndexOf(StringTable.zd(1595417236)) >= 0;

                key = value.Substring(left + 1);

                string aplstx = value.Replace(StringTable.zd(1595425160), string.Empty);
                aplstx = aplstx.Trim('.');
                aplstx = aplstx.Trim('/');
                // For example, a cleaned value "abcdef/x" gives tab_dir "abcd".
                tab_dir = aplstx.Substring(0, 4);
                ok = true;
            }
        }
        catch (Exception)
        {
        }

        return ok;
    }

    /// <summary>
    /// Special elements are added by uid, and the walk does not descend into them. Other elements
    /// are searched recursively. node itself is not checked.
    /// </summary>
    public void RegisterNodes(XmlNode node)
    {
        for (int i = 0; i < node.ChildNodes.Count; i++)
        {
            XmlNode n = node.ChildNodes[i];

            if (XMLQuery.IsCommentOrTextNode(n))
            {
                continue;
            }

            if (TextOption.TextEquals(n.Name, StringTable.zd(1595418675)))
            {
                string uid = XMLQuery.GetAttribute(n, StringTable.zd(1595423835));

                this.GetDatastore().NodeIndex.Add(uid, n);
            }
            else
            {
                this.RegisterNodes(n);
            }
        }
    }

    /// <summary>
    /// Only the two references are dropped; the datastore's tables stay intact.
    /// </summary>
    public void Dispose()
    {
        this.SetDatastore(null);
        this.SetBackbone(null);
        GC.SuppressFinalize(this);
    }
}
