/*
 * Copies values out of a loaded result XmlDocument and onto an output XmlNode, as attributes and
 * as appended child elements. Transform stores the source document and the target node in two
 * fields and records the selector on the target. It then runs at most one of ten private readers,
 * chosen by that selector. The readers pull text through small get* helpers, which give an empty
 * string when their lookup finds nothing and join repeated matches with one shared separator. They
 * write the values back with XMLQuery.SetAttribute. The readers take no parameters and read only
 * the fields Transform sets, so Transform must run first; Dispose clears those fields.
 */
using System;
using System.Xml;
using System.Collections.Generic;
using Prototype.Business.Model.Lib;

/// <summary>
/// Per-call state lives in fields, so an instance handles one Transform at a time. A second call
/// replaces the source and target of the first.
/// </summary>
internal sealed class XmlTransformer : IDisposable
{
	/// <summary>
	/// Manager given to the constructor; it is held until Dispose sets it to null.
	/// </summary>
	private DatastoreManager rtrans = null;
	/// <summary>
	/// Source document for the current Transform. Every reader starts from its DocumentElement or
	/// runs XPath selections against it.
	/// </summary>
	private XmlDocument xresult = null;
	/// <summary>
	/// Target that receives the attributes and appended children. New elements are created through
	/// its OwnerDocument so that they can be appended to it.
	/// </summary>
	private XmlNode xparent = null;

    /// <summary>
    /// Stores the manager as given, with no check, so a null manager is accepted here.
    /// </summary>
    public XmlTransformer(DatastoreManager manager)
    {
        rtrans = manager;
    }

    /// <summary>
    /// The result goes onto parent: attributes are set on it and, for some selectors, new child
    /// elements are appended to it. Nothing is returned.
    /// </summary>
    public void Transform(XmlDocument result, string trans, XmlNode parent)
    {
        // Both fields must be set before the dispatch below, because each reader reads only these
        // fields.
        xresult = result;
        xparent = parent;

        // The selector is recorded before dispatch, so even an unmatched selector leaves this one
        // attribute on the target. rstaff later skips exactly this attribute when it copies the
        // target's attributes onto each section element.
        XMLQuery.SetAttribute(parent, StringTable.zd(1595422936), trans);

        // Selectors are tested in this fixed order with TextOption.TextEquals. The first match
        // runs its reader and the later tests are skipped. A selector that matches none leaves
        // only the attribute set above, and no error is raised.
        if (TextOption.TextEquals(trans, StringTable.zd(1595417162)))
        {
            rorder();
        }

        else if (TextOption.TextEquals(trans, StringTable.zd(1595437326)))
        {
            rperson();
        }

        else if (TextOption.TextEquals(trans, StringTable.zd(1595437367)))
        {
            rstaff();
        }

        else if (TextOption.TextEquals(trans, StringTable.zd(1595437372)))
        {
            rorg();
        }

        else if (TextOption.TextEquals(trans, StringTable.zd(1595437349)))
        {
            rconstructions();
        }

        else if (TextOption.TextEquals(trans, StringTable.zd(1595437778)))
        {
            rconro();
        }

        else if (TextOption.TextEquals(trans, StringTable.zd(1595437787)))
        {
            rconon();
        }

        else if (TextOption.TextEquals(trans, StringTable.zd(1595437760)))
        {
            revent();
        }

        else if (TextOption.TextEquals(trans, StringTable.zd(1595437769)))
        {
            rdetails();
        }

        else if (TextOption.TextEquals(trans, StringTable.zd(1595419890)))
        {
            rdebit();
        }

    }

    /// <summary>
    /// Reads one child of the root and a second node nested inside it, then flattens their values
    /// into attributes on the target.
    /// </summary>
    private void rdebit()
    {
        // The version comes from a single root attribute with no fallback. It is also written
        // under an attribute name the other readers do not use for the version.
        string version = XMLQuery.GetAttribute(xresult.DocumentElement, StringTable.zd(1595417955));

        XmlNode node = XMLQuery.GetSingleChild(xresult.DocumentElement, StringTable.zd(1595437814));
        // subnode is looked up inside node, so the keys, values and labels read from it depend on
        // node having been found first.
        XmlNode subnode = XMLQuery.GetSingleChild(node, StringTable.zd(1595437796));
        XMLQuery.SetAttribute(xparent, StringTable.zd(1595437727), version);

        // getchild gives one trimmed text, getretext one attribute of a child, and getchildren the
        // texts of all matching children joined with the shared separator. Each gives empty when
        // its child lookup finds nothing.
        string code = getchild(node, StringTable.zd(1595437704));
        string title = getretext(node, StringTable.zd(1595437730), StringTable.zd(1595437661));
        string types = getchildren(node, StringTable.zd(1595437640));
        string note = getretext(node, StringTable.zd(1595437693), StringTable.zd(1595437661));
        string name = getchild(node, StringTable.zd(1595437584));
        string text = getretext(node, StringTable.zd(1595437573), StringTable.zd(1595437661));
        string label = getretext(node, StringTable.zd(1595437625), StringTable.zd(1595437661));
        string category = getchild(node, StringTable.zd(1595438032));
        string items = getchildren(node, StringTable.zd(1595438031));
        string keys = getchildren(subnode, StringTable.zd(1595417269));
        string values = getchildren(subnode, StringTable.zd(1595410656));
        string labels = getchildren(subnode, StringTable.zd(1595410587));
        // All reads finish before any write. If a read throws, none of the attributes below have
        // been set; only the version and the selector are on the target.
        XMLQuery.SetAttribute(xparent, StringTable.zd(1595411313), code);
        XMLQuery.SetAttribute(xparent, StringTable.zd(1595438054), title);
        XMLQuery.SetAttribute(xparent, StringTable.zd(1595437968), types);
        XMLQuery.SetAttribute(xparent, StringTable.zd(1595437958), note);
        XMLQuery.SetAttribute(xparent, StringTable.zd(1595413009), name);
        XMLQuery.SetAttribute(xparent, StringTable.zd(1595438006), text);
        XMLQuery.SetAttribute(xparent, StringTable.zd(1595437985), label);
        XMLQuery.SetAttribute(xparent, StringTable.zd(1595437904), category);
        XMLQuery.SetAttribute(xparent, StringTable.zd(1595437888), items);
        XMLQuery.SetAttribute(xparent, StringTable.zd(1595437942), keys);
        XMLQuery.SetAttribute(xparent, StringTable.zd(1595437925), values);
        XMLQuery.SetAttribute(xparent, StringTable.zd(1595437849), labels);
        
    }

    /// <summary>
    /// Has two layouts, chosen by a prefix of the root's version attribute. The prefixed layout
    /// appends one element per member node and one per group node. Any other version is flattened
    /// into target attributes, reading the same paths and writing the same names as rperson.
    /// </summary>
    private void rorder()
    {
        // There is no fallback here. The branch below is chosen from this one attribute alone.
        string version = XMLQuery.GetAttribute(xresult.DocumentElement, StringTable.zd(1595437837));
        XMLQuery.SetAttribute(xparent, StringTable.zd(1595438202), version);

        if (version.StartsWith(StringTable.zd(1595437859)))
        {
            // getresult applies each path to the whole document, so these take the first node the
            // path reaches, trimmed, or empty when nothing matches.
            string owner = getresult(xresult, StringTable.zd(1595437864));
            string reference = getresult(xresult, StringTable.zd(1595428038));
            string category = getresult(xresult, StringTable.zd(1595428074));
            XMLQuery.SetAttribute(xparent, StringTable.zd(1595419232), owner);
            XMLQuery.SetAttribute(xparent, StringTable.zd(1595428020), reference);
            XMLQuery.SetAttribute(xparent, StringTable.zd(1595437904), category);

            // Each selected member becomes one new element appended to the target, in the document
            // order SelectNodes returns.
            XmlNodeList members = xresult.SelectNodes(StringTable.zd(1595428006));
            for (int i = 0; i < members.Count; i++)
            {
                XmlNode member = members[i];
                // key is an attribute of the member itself. name, role and code are the texts of
                // nodes selected relative to the member. label, text and extra are attributes of
                // those same three nodes, read with getseltext using the same relative paths.
                string key = XMLQuery.GetAttribute(member, StringTable.zd(1595427914));
                string name = getresult(member, StringTable.zd(1595427945));
                string label = getseltext(member, StringTable.zd(1595427945), StringTable.zd(1595437625));
                string role = getresult(member, StringTable.zd(1595427902));
                string code = getresult(member, StringTable.zd(1595428293));
                string text = getseltext(member, StringTable.zd(1595427902), StringTable.zd(1595428246));
                string extra = getseltext(member, StringTable.zd(1595428293), StringTable.zd(1595428232));

                // The element is created by the target's owner document and not by xresult,
                // because XmlNode.AppendChild rejects a node created by a different document.
                XmlElement child = xparent.OwnerDocument.CreateElement(StringTable.zd(1595412852));
                XMLQuery.SetAttribute(child, StringTable.zd(1595428262), key);
                XMLQuery.SetAttribute(child, StringTable.zd(1595413009), name);
                XMLQuery.SetAttribute(child, StringTable.zd(1595437985), label);
                XMLQuery.SetAttribute(child, StringTable.zd(1595428186), role);
                XMLQuery.SetAttribute(child, StringTable.zd(1595411313), code);
                XMLQuery.SetAttribute(child, StringTable.zd(1595438006), text);
                XMLQuery.SetAttribute(child, StringTable.zd(1595428165), extra);
                xparent.AppendChild(child);
            }

            // Each group becomes one element. It carries the group's key, title and joined values,
            // plus a numbered list of tag and text pairs built from its fields.
            XmlNodeList groups = xresult.SelectNodes(StringTable.zd(1595428216));
            for (int j = 0; j < groups.Count; j++)
            {
                XmlNode group = groups[j];
                string key = getresult(group, StringTable.zd(1595428101));
                string title = getseltext(group, StringTable.zd(1595428101), StringTable.zd(1595428134));
                // getresults joins every matching node's text, so several values arrive as one
                // separated string.
                string values = getresults(group, StringTable.zd(1595428547));

                // tags keeps tags in first-seen order, because Dictionary enumeration order is not
                // guaranteed; texts holds the merged text for each tag. Both are created fresh for
                // each group, so one group's tags never leak into the next.
                List<string> tags = new List<string>();
                Dictionary<string, string> texts = new Dictionary<string, string>();

                XmlNodeList fields = group.SelectNodes(StringTable.zd(1595428598));
                for (int k = 0; k < fields.Count; k++)
                {
                    XmlNode field = fields[k];
                    string tag = XMLQuery.GetAttribute(field, StringTable.zd(1595428589));
                    // Tags are trimmed and lower-cased, so fields that differ only in surrounding
                    // space or letter case merge into one entry.
                    tag = tag.Trim().ToLower();
                    string txt = field.InnerText.Trim();
                    // The first occurrence of a tag records its text and its position. Later
                    // occurrences append to the stored text with the shared separator and keep the
                    // first position. Example: fields tagged A, b, a with texts x, y, z give tags
                    // [a, b], texts[a] = x+sep+z and texts[b] = y.
                    if (texts.ContainsKey(tag) == false)
                    {
                        texts.Add(tag, txt);
                        tags.Add(tag);
                    }
                    else
                    {
                        string otxt = texts[tag];
                        texts.Remove(tag);
                        txt = otxt + StringTable.zd(1595420121) + txt;
                        texts.Add(tag, txt);
                    }
                }

                XmlElement child = xparent.OwnerDocument.CreateElement(StringTable.zd(1595428489));
                XMLQuery.SetAttribute(child, StringTable.zd(1595417269), key);
                XMLQuery.SetAttribute(child, StringTable.zd(1595413216), title);
                XMLQuery.SetAttribute(child, StringTable.zd(1595410587), values);
                // The count tells a consumer how many numbered pairs follow; their indexes run
                // from 0 to count-1.
                XMLQuery.SetAttribute(child, StringTable.zd(1595428539), tags.Count.ToString());
                for (int m = 0; m < tags.Count; m++)
                {
                    string tag = tags[m];
                    string txt = texts[tag];
                    // Each pair is written as two attributes, each named by its own fixed prefix
                    // with the index appended. Example: tags [a, b] give, at m = 0, the merged
                    // text of a and the tag a under the two prefixes with 0 appended, and at m = 1
                    // the same for b.
                    XMLQuery.SetAttribute(child, StringTable.zd(1595428521) + m.ToString(), txt);
                    XMLQuery.SetAttribute(child, StringTable.zd(1595428446) + m.ToString(), tag);
                }

                xparent.AppendChild(child);
            }
        }
        else
        {
            // In this branch no child elements are created. Single values and joined lists come
            // from document-wide paths and go straight onto the target.
            string reference = getresult(xresult, StringTable.zd(1595428038));
            string code = getresult(xresult, StringTable.zd(1595428428));
            string name = getresult(xresult, StringTable.zd(1595428363));
            string items = getresults(xresult, StringTable.zd(1595428826));
            string status = getresult(xresult, StringTable.zd(1595428761));
            // date is read with getresults, so several matching nodes give one joined string
            // rather than only the first.
            string date = getresults(xresult, StringTable.zd(1595428776));
            string text = getretext(xresult, StringTable.zd(1595428722), StringTable.zd(1595428246));
            string label = getretext(xresult, StringTable.zd(1595428633), StringTable.zd(1595437625));
            XMLQuery.SetAttribute(xparent, StringTable.zd(1595411313), code);
            XMLQuery.SetAttribute(xparent, StringTable.zd(1595428020), reference);
            XMLQuery.SetAttribute(xparent, StringTable.zd(1595413009), name);
            XMLQuery.SetAttribute(xparent, StringTable.zd(1595437888), items);
            XMLQuery.SetAttribute(xparent, StringTable.zd(1595419553), status);
            XMLQuery.SetAttribute(xparent, StringTable.zd(1595419371), date);
            XMLQuery.SetAttribute(xparent, StringTable.zd(1595438006), text);
            XMLQuery.SetAttribute(xparent, StringTable.zd(1595437985), label);
        }
    }

    /// <summary>
    /// Flattens the result into target attributes from document-wide paths. Like rorder, it reads
    /// the version from one root attribute with no fallback to the second one the other readers
    /// try.
    /// </summary>
    private void rperson()
    {
        string version = XMLQuery.GetAttribute(xresult.DocumentElement, StringTable.zd(1595437837));
        XMLQuery.SetAttribute(xparent, StringTable.zd(1595438202), version);

        string reference = getresult(xresult, StringTable.zd(1595428038));
        string code = getresult(xresult, StringTable.zd(1595428428));
        string name = getresult(xresult, StringTable.zd(1595428363));
        string items = getresults(xresult, StringTable.zd(1595428826));
        string status = getresult(xresult, StringTable.zd(1595428761));
        string date = getresults(xresult, StringTable.zd(1595428776));
        // On the document, getretext selects a node by XPath and returns one of its attributes, or
        // empty when no node is selected.
        string text = getretext(xresult, StringTable.zd(1595428722), StringTable.zd(1595428246));
        string label = getretext(xresult, StringTable.zd(1595428633), StringTable.zd(1595437625));
        XMLQuery.SetAttribute(xparent, StringTable.zd(1595411313), code);
        XMLQuery.SetAttribute(xparent, StringTable.zd(1595428020), reference);
        XMLQuery.SetAttribute(xparent, StringTable.zd(1595413009), name);
        XMLQuery.SetAttribute(xparent, StringTable.zd(1595437888), items);
        XMLQuery.SetAttribute(xparent, StringTable.zd(1595419553), status);
        XMLQuery.SetAttribute(xparent, StringTable.zd(1595419371), date);
        XMLQuery.SetAttribute(xparent, StringTable.zd(1595438006), text);
        XMLQuery.SetAttribute(xparent, StringTable.zd(1595437985), label);
    }

    /// <summary>
    /// Reads one record node two levels below the root and flattens its values onto the target.
    /// </summary>
    private void revent()
    {
        string version = XMLQuery.GetAttribute(xresult.DocumentElement, StringTable.zd(1595437837));
        // When TextOption.IsEmpty reports the first version attribute as empty, the second root
        // attribute is used instead. Either value is written under the same target attribute.
        if (TextOption.IsEmpty(version))
        {
            version = XMLQuery.GetAttribute(xresult.DocumentElement, StringTable.zd(1595417955));
        }

        XMLQuery.SetAttribute(xparent, StringTable.zd(1595438202), version);

        // vu is replaced by its inner child, so every read below is relative to that inner node.
        // The outer node is not read again.
        XmlNode vu = XMLQuery.GetSingleChild(xresult.DocumentElement, StringTable.zd(1595426144));
        XmlNode vv = XMLQuery.GetSingleChild(vu, StringTable.zd(1595427332));
        vu = vv;

        string key = XMLQuery.GetAttribute(vu, StringTable.zd(1595413167));
        // name is gathered from the children of a sub-node, so a name in several parts ends up
        // joined with the shared separator.
        XmlNode namenode = XMLQuery.GetSingleChild(vu, StringTable.zd(1595426015));
        string name = getchildren(namenode, StringTable.zd(1595426070));
        string number = getchild(vu, StringTable.zd(1595419173));
        string label = getretext(vu, StringTable.zd(1595427477), StringTable.zd(1595437661));
        string title = getretext(vu, StringTable.zd(1595427134), StringTable.zd(1595413216));
        string sizes = getchildren(vu, StringTable.zd(1595427514));
        string parts = getchildren(vu, StringTable.zd(1595427462));
        string text = getretext(vu, StringTable.zd(1595427118), StringTable.zd(1595413216));
        string code = getchild(vu, StringTable.zd(1595427502));
        string category = getchild(vu, StringTable.zd(1595427530));
        string items = getchildren(vu, StringTable.zd(1595438031));

        // key, title, number and sizes are written under the names they were read from, while
        // label and parts are written under different names.
        XMLQuery.SetAttribute(xparent, StringTable.zd(1595413167), key);
        XMLQuery.SetAttribute(xparent, StringTable.zd(1595427134), title);
        XMLQuery.SetAttribute(xparent, StringTable.zd(1595413009), name);
        XMLQuery.SetAttribute(xparent, StringTable.zd(1595419173), number);
        XMLQuery.SetAttribute(xparent, StringTable.zd(1595427777), label);
        XMLQuery.SetAttribute(xparent, StringTable.zd(1595427367), parts);
        XMLQuery.SetAttribute(xparent, StringTable.zd(1595427514), sizes);
        XMLQuery.SetAttribute(xparent, StringTable.zd(1595438006), text);
        XMLQuery.SetAttribute(xparent, StringTable.zd(1595411313), code);
        XMLQuery.SetAttribute(xparent, StringTable.zd(1595437904), category);
        XMLQuery.SetAttribute(xparent, StringTable.zd(1595437888), items);

    }

    /// <summary>
    /// Chooses between two layouts from prefixes of the version: document-wide path reads, or child
    /// reads under one node below the root.
    /// </summary>
    private void rorg()
    {
        string version = XMLQuery.GetAttribute(xresult.DocumentElement, StringTable.zd(1595437837));
        if (TextOption.IsEmpty(version))
        {
            version = XMLQuery.GetAttribute(xresult.DocumentElement, StringTable.zd(1595417955));
        }

        XMLQuery.SetAttribute(xparent, StringTable.zd(1595438202), version);

        // The path branch runs when the version lacks the first prefix or has the second. A
        // version that starts with both therefore still uses path reads. Only a version with the
        // first prefix and not the second reaches the child-based branch.
        if (version.StartsWith(StringTable.zd(1595428665)) == false || version.StartsWith(StringTable.zd(1595437859)) == true)
        {
            string number = getresult(xresult, StringTable.zd(1595428646));
            string code = getresult(xresult, StringTable.zd(1595427028));
            string name = getresult(xresult, StringTable.zd(1595427041));
            string items = getresults(xresult, StringTable.zd(1595426996));
            string status = getresult(xresult, StringTable.zd(1595426889));
            // items and date are joined lists, while number, code, name and status are each the
            // first match only.
            string date = getresults(xresult, StringTable.zd(1595426842));
            string text = getretext(xresult, StringTable.zd(1595426831), StringTable.zd(1595428246));
            XMLQuery.SetAttribute(xparent, StringTable.zd(1595411313), code);
            XMLQuery.SetAttribute(xparent, StringTable.zd(1595419173), number);
            XMLQuery.SetAttribute(xparent, StringTable.zd(1595413009), name);
            XMLQuery.SetAttribute(xparent, StringTable.zd(1595437888), items);
            XMLQuery.SetAttribute(xparent, StringTable.zd(1595419553), status);
            XMLQuery.SetAttribute(xparent, StringTable.zd(1595419371), date);
            XMLQuery.SetAttribute(xparent, StringTable.zd(1595438006), text);
        }
        else
        {
            // Every value here is read relative to node. kind, title and remark are written under
            // names different from those they were read from.
            XmlNode node = XMLQuery.GetSingleChild(xresult.DocumentElement, StringTable.zd(1595426856));
            string number = getchild(node, StringTable.zd(1595419173));
            string code = getchild(node, StringTable.zd(1595437704));
            string kind = getchild(node, StringTable.zd(1595427322));
            string items = getchildren(node, StringTable.zd(1595427219));
            string date = getchild(node, StringTable.zd(1595427213));
            string period = getchild(node, StringTable.zd(1595427232));
            string title = getchild(node, StringTable.zd(1595437730));
            string remark = getchild(node, StringTable.zd(1595427159));
            string category = getchild(node, StringTable.zd(1595438032));
            XMLQuery.SetAttribute(xparent, StringTable.zd(1595411313), code);
            XMLQuery.SetAttribute(xparent, StringTable.zd(1595419173), number);
            XMLQuery.SetAttribute(xparent, StringTable.zd(1595427190), kind);
            XMLQuery.SetAttribute(xparent, StringTable.zd(1595437888), items);
            XMLQuery.SetAttribute(xparent, StringTable.zd(1595419371), date);
            XMLQuery.SetAttribute(xparent, StringTable.zd(1595437904), category);
            XMLQuery.SetAttribute(xparent, StringTable.zd(1595427232), period);
            XMLQuery.SetAttribute(xparent, StringTable.zd(1595427175), title);
            XMLQuery.SetAttribute(xparent, StringTable.zd(1595427098), remark);
        }
    }

    /// <summary>
    /// Appends one element per selected section. Each element starts as a copy of the target's
    /// current attributes, less the selector, and is then overlaid with that section's own values.
    /// </summary>
    private void rstaff()
    {
        string version = XMLQuery.GetAttribute(xresult.DocumentElement, StringTable.zd(1595437837));
        if (TextOption.IsEmpty(version))
        {
            version = XMLQuery.GetAttribute(xresult.DocumentElement, StringTable.zd(1595417955));
        }

        XMLQuery.SetAttribute(xparent, StringTable.zd(1595438202), version);

        // Sections are selected by path over the whole document and processed in document order.
        XmlNodeList xruralc = xresult.SelectNodes(StringTable.zd(1595427081));
        for (int i = 0;i < xruralc.Count; i++)
        {
            XmlNode secnode = xruralc[i];
            // key is an attribute of the section itself; the other values come from its children.
            string key = XMLQuery.GetAttribute(secnode, StringTable.zd(1595413167));
            string title = getretext(secnode, StringTable.zd(1595427134), StringTable.zd(1595413216));
            string text = getretext(secnode, StringTable.zd(1595427118), StringTable.zd(1595413216));
            // textcode reads a second attribute from the same child that text comes from.
            string textcode = getretext(secnode, StringTable.zd(1595427118), StringTable.zd(1595427551));
            string category = getchild(secnode, StringTable.zd(1595427530));
            string extra = getchild(secnode, StringTable.zd(1595427559));
            string label = getretext(secnode, StringTable.zd(1595427477), StringTable.zd(1595437661));
            string number = getchild(secnode, StringTable.zd(1595419173));
            string parts = getchildren(secnode, StringTable.zd(1595427462));
            string items = getchildren(secnode, StringTable.zd(1595438031));
            string sizes = getchildren(secnode, StringTable.zd(1595427514));
            string weights = getchildren(secnode, StringTable.zd(1595427488));
            string code = getchild(secnode, StringTable.zd(1595427502));
            string owners = getchildren(secnode, StringTable.zd(1595427417));
            string name = string.Empty;
            if (version.StartsWith(StringTable.zd(1595427454)) || version.StartsWith(StringTable.zd(1595427431)))
            {
                name = getchildren(secnode, StringTable.zd(1595427436));
            }
            else
            {
                name = getchildren(secnode, StringTable.zd(1595427436));
            }

            XmlElement child = xparent.OwnerDocument.CreateElement(StringTable.zd(1595427332));
            // Copies the target's attributes as they stand now: the version written above plus any
            // attributes the target already had. Earlier sections add nothing here, because they
            // were appended as children and not as attributes. The selector attribute is skipped.
            for (int j = 0; j < xparent.Attributes.Count; j++)
            {
                string attname = xparent.Attributes[j].Name;
                if (TextOption.TextEquals(attname, StringTable.zd(1595422936)))
                {
                    continue;
                }

                // Values are trimmed on copy, so an inherited attribute can differ from the
                // target's own value by surrounding whitespace.
                string attvalue = xparent.Attributes[j].Value.Trim();
                XMLQuery.SetAttribute(child, attname, attvalue);
            }

            // These are written after the copy, so where a name collides with an inherited
            // attribute, the section's value is the one set last.
            XMLQuery.SetAttribute(child, StringTable.zd(1595413167), key);
            XMLQuery.SetAttribute(child, StringTable.zd(1595427134), title);
            XMLQuery.SetAttribute(child, StringTable.zd(1595411313), code);
            XMLQuery.SetAttribute(child, StringTable.zd(1595419173), number);
            XMLQuery.SetAttribute(child, StringTable.zd(1595413009), name);
            XMLQuery.SetAttribute(child, StringTable.zd(1595427383), owners);
            XMLQuery.SetAttribute(child, StringTable.zd(1595437888), items);
            XMLQuery.SetAttribute(child, StringTable.zd(1595427367), parts);
            XMLQuery.SetAttribute(child, StringTable.zd(1595438006), text);
            XMLQuery.SetAttribute(child, StringTable.zd(1595427798), textcode);
            XMLQuery.SetAttribute(child, StringTable.zd(1595437904), category);
            XMLQuery.SetAttribute(child, StringTable.zd(1595427559), extra);
            XMLQuery.SetAttribute(child, StringTable.zd(1595427777), label);
            XMLQuery.SetAttribute(child, StringTable.zd(1595427514), sizes);
            XMLQuery.SetAttribute(child, StringTable.zd(1595427488), weights);
            // Each section's element is appended after the previous one, which keeps document
            // order.
            xparent.AppendChild(child);
        }
    }

    /// <summary>
    /// Builds a line value and a column value from one text, then merges tagged field texts from
    /// rows of a selected node. It writes five chosen map entries and those two values to the
    /// target. Unlike the other readers, it writes no version attribute.
    /// </summary>
    private void rconstructions()
    {
        // Every output starts empty, so a part missing from the source is written as an empty
        // attribute.
        string lines_value = string.Empty;
        string column_value = string.Empty;
        string whole_value = string.Empty;

        // vu is reused for each step of the descent. The null check below guards only the result
        // of the second step.
        XmlNode vu = XMLQuery.GetSingleChild(xresult.DocumentElement, StringTable.zd(1595427831));
        vu = XMLQuery.GetSingleChild(vu, StringTable.zd(1595427821));
        if (vu != null)
        {
            // whole_value is set only when the descent finds a node. Otherwise it stays empty and
            // the split below finds nothing.
            whole_value = vu.InnerText.Trim();
        }

        // Splits at the last occurrence of the separator: text before it becomes lines_value, and
        // text from one past that index becomes column_value. Example: in a 9-character text with
        // the last separator at index 5, lines_value takes characters 0 to 4 and column_value
        // characters 6 to 8. A separator at index 0, or none at all (i = -1), leaves both empty.
        int i = whole_value.LastIndexOf(StringTable.zd(1595422785));
        if (i > 0)
        {
            lines_value = whole_value.Substring(0, i);
            column_value = whole_value.Substring(i + 1);
        }

        // vu now points at a child picked by an attribute match, replacing the node used for the
        // split.
        vu = XMLQuery.GetSingleChild(xresult.DocumentElement, StringTable.zd(1595427742));
        vu = XMLQuery.GetSingleChildWithAttribute(vu, StringTable.zd(1595427721), StringTable.zd(1595427773), StringTable.zd(1595433251));

        // Uses the same merge rule as the groups in rorder: first-seen order in rw, and the text
        // for each tag in rx.
        List<string> rw = new List<string>();
        Dictionary<string, string> rx = new Dictionary<string, string>();

        // Walks three levels of children: rows, then the cells in each row, then the fields in
        // each cell.
        List<XmlNode> vx = XMLQuery.GetMultipleChildren(vu, StringTable.zd(1595427721));
        for (int j = 0; j < vx.Count; j++)
        {
            XmlNode row = vx[j];
            List<XmlNode> cells = XMLQuery.GetMultipleChildren(row, StringTable.zd(1595417289));
            for (int k = 0; k < cells.Count; k++)
            {
                XmlNode cell = cells[k];
                List<XmlNode> fields = XMLQuery.GetMultipleChildren(cell, StringTable.zd(1595417226));
                for (int m = 0; m < fields.Count; m++)
                {
                    XmlNode field = fields[m];
                    string tag = XMLQuery.GetAttribute(field, StringTable.zd(1595417269));
                    // After trimming and lower-casing, one tag value is skipped entirely, so it
                    // never enters the map.
                    tag = tag.Trim().ToLower();
                    if (TextOption.TextEquals(tag, StringTable.zd(1595427753)))
                    {
                       continue;
                    }

                    string txt = field.InnerText.Trim();
                    // A repeated tag appends to its stored text with the shared separator.
                    // Example: two fields tagged x with texts 1 and 2 leave rx[x] = 1+sep+2.
                    if (rx.ContainsKey(tag) == false)
                    {
                        rx.Add(tag, txt);
                        rw.Add(tag);
                    }

                    else
                    {
                        string otxt = rx[tag];
                        rx.Remove(tag);
                        txt = otxt + StringTable.zd(1595420121) + txt;
                        rx.Add(tag, txt);
                    }
                }
            }
        }

        // A second pass over cells directly under vu looks for one tag. In each section, the first
        // such field sets lines_value and stops that section's scan, so the last section with a
        // match decides. A match replaces the lines_value from the split above, while column_value
        // is kept.
        List<XmlNode> sections = XMLQuery.GetMultipleChildren(vu, StringTable.zd(1595417289));
        for (int l = 0; l < sections.Count; l++)
        {
            XmlNode section = sections[l];
            List<XmlNode> fields = XMLQuery.GetMultipleChildren(section, StringTable.zd(1595417226));
            for (int n = 0; n < fields.Count; n++)
            {
                XmlNode field = fields[n];
                string tag = XMLQuery.GetAttribute(field, StringTable.zd(1595417269));
                tag = tag.Trim().ToLower();
                if (TextOption.TextEquals(tag, StringTable.zd(1595427650)))
                {
                    string tile1 = field.InnerText.Trim();
                    lines_value = tile1;
                    break;
                }
            }
        }

        string cdcode = string.Empty;
        string cdfpath = string.Empty;
        string cdcname = string.Empty;
        string cdpath = string.Empty;
        string cdqty = string.Empty;
        // Each output is taken from the map only when its key is present; otherwise it stays
        // empty. Map keys were trimmed and lower-cased on insert, and these lookups are exact
        // ordinal Dictionary matches.
        string tkey = StringTable.zd(1595427706);

        if (rx.ContainsKey(tkey) == true)
        {
            cdcode = rx[tkey];
        }

        tkey = StringTable.zd(1595427691);
        if (rx.ContainsKey(tkey) == true)
        {
            cdfpath = rx[tkey];
        }

        tkey = StringTable.zd(1595419173);
        if (rx.ContainsKey(tkey) == true)
        {
            cdqty = rx[tkey];
        }

        tkey = StringTable.zd(1595427614);
        if (rx.ContainsKey(tkey) == true)
        {
            cdpath = rx[tkey];
        }

        tkey = StringTable.zd(1595428246);
        if (rx.ContainsKey(tkey) == true)
        {
            cdcname = rx[tkey];
        }

        // column_value is written under the attribute name the other readers fill from their code
        // values, and lines_value under the one they fill from name.
        XMLQuery.SetAttribute(xparent, StringTable.zd(1595411313), column_value);
        XMLQuery.SetAttribute(xparent, StringTable.zd(1595413009), lines_value);
        XMLQuery.SetAttribute(xparent, StringTable.zd(1595419173), cdqty);
        XMLQuery.SetAttribute(xparent, StringTable.zd(1595438006), cdcname);
        XMLQuery.SetAttribute(xparent, StringTable.zd(1595419553), cdpath);
        XMLQuery.SetAttribute(xparent, StringTable.zd(1595427706), cdcode);
        XMLQuery.SetAttribute(xparent, StringTable.zd(1595427691), cdfpath);

    }

    /// <summary>
    /// Reads a node below the root. If that node has a particular child, the child is treated as
    /// the record. Otherwise the record fields are read from the outer node itself, using a
    /// different set of child names.
    /// </summary>
    private void rconon()
    {
        string version = XMLQuery.GetAttribute(xresult.DocumentElement, StringTable.zd(1595437837));
        if (TextOption.IsEmpty(version))
        {
            version = XMLQuery.GetAttribute(xresult.DocumentElement, StringTable.zd(1595417955));
        }

        XMLQuery.SetAttribute(xparent, StringTable.zd(1595438202), version);

        XmlNode vu = XMLQuery.GetSingleChild(xresult.DocumentElement, StringTable.zd(1595425854));
        XmlNode vv = XMLQuery.GetSingleChild(vu, StringTable.zd(1595427332));
        // A null vv selects the second layout. vu is replaced by vv only in the first layout, so
        // both branches read through vu.
        if (vv != null)
        {
            vu = vv;
            // partner comes one level deeper, from a child of partnernode.
            XmlNode partnernode = XMLQuery.GetSingleChild(vu, StringTable.zd(1595425836));
            string partner = getchild(partnernode, StringTable.zd(1595426267));
            string owner = getchild(vu, StringTable.zd(1595426302));
            string category = getchild(vu, StringTable.zd(1595427530));
            string items = getchildren(vu, StringTable.zd(1595438031));
            string code = getchild(vu, StringTable.zd(1595427502));
            string place = getchild(vu, StringTable.zd(1595426280));
            string text = getretext(vu, StringTable.zd(1595428246), StringTable.zd(1595413216));
            string note = getretext(vu, StringTable.zd(1595426176), StringTable.zd(1595413216));
            XMLQuery.SetAttribute(xparent, StringTable.zd(1595411313), code);
            XMLQuery.SetAttribute(xparent, StringTable.zd(1595426302), owner);
            XMLQuery.SetAttribute(xparent, StringTable.zd(1595426224), partner);
            XMLQuery.SetAttribute(xparent, StringTable.zd(1595437888), items);
            XMLQuery.SetAttribute(xparent, StringTable.zd(1595426280), place);
            XMLQuery.SetAttribute(xparent, StringTable.zd(1595437904), category);
            XMLQuery.SetAttribute(xparent, StringTable.zd(1595438006), text);
            XMLQuery.SetAttribute(xparent, StringTable.zd(1595426176), note);
        }
        else
        {
            // In this layout several values are joined lists. text, remark and category join one
            // attribute from each repeated child through getchildrentext, instead of joining child
            // texts.
            string partner = getchild(vu, StringTable.zd(1595426210));
            string owner = getchild(vu, StringTable.zd(1595419173));
            string phase = getchildren(vu, StringTable.zd(1595426220));
            string date = getchildren(vu, StringTable.zd(1595427213));
            string kind = getchildren(vu, StringTable.zd(1595426138));
            string code = getchild(vu, StringTable.zd(1595437704));
            string items = getchildren(vu, StringTable.zd(1595427219));
            string text = getchildrentext(vu, StringTable.zd(1595437573), StringTable.zd(1595437661));
            string remark = getchildrentext(vu, StringTable.zd(1595426120), StringTable.zd(1595437661));
            string category = getchildrentext(vu, StringTable.zd(1595438032), StringTable.zd(1595437661));
            XMLQuery.SetAttribute(xparent, StringTable.zd(1595411313), code);
            XMLQuery.SetAttribute(xparent, StringTable.zd(1595426302), owner);
            XMLQuery.SetAttribute(xparent, StringTable.zd(1595426224), partner);
            XMLQuery.SetAttribute(xparent, StringTable.zd(1595437888), items);
            XMLQuery.SetAttribute(xparent, StringTable.zd(1595426138), kind);
            XMLQuery.SetAttribute(xparent, StringTable.zd(1595426220), phase);
            XMLQuery.SetAttribute(xparent, StringTable.zd(1595419371), date);
            XMLQuery.SetAttribute(xparent, StringTable.zd(1595437904), category);
            XMLQuery.SetAttribute(xparent, StringTable.zd(1595438006), text);
            XMLQuery.SetAttribute(xparent, StringTable.zd(1595427098), remark);
        }
    }

    /// <summary>
    /// Reads a record node two levels below the root. It copies one kind of its children into the
    /// target as deep imported copies and flattens its other values into attributes.
    /// </summary>
    private void rconro()
    {
        string version = XMLQuery.GetAttribute(xresult.DocumentElement, StringTable.zd(1595437837));
        if (TextOption.IsEmpty(version))
        {
            version = XMLQuery.GetAttribute(xresult.DocumentElement, StringTable.zd(1595417955));
        }

        XMLQuery.SetAttribute(xparent, StringTable.zd(1595438202), version);

        XmlNode vu = XMLQuery.GetSingleChild(xresult.DocumentElement, StringTable.zd(1595427632));
        // vu is replaced by its inner child, so all reads below are relative to that inner node.
        XmlNode vv = XMLQuery.GetSingleChild(vu, StringTable.zd(1595427332));
        vu = vv;

        string key = XMLQuery.GetAttribute(vu, StringTable.zd(1595413167));
        // Most values are joined lists of repeated children. category, number and code take a
        // single child each, key is an attribute of vu, and title is an attribute of a child.
        string name = getchildren(vu, StringTable.zd(1595427622));
        string category = getchild(vu, StringTable.zd(1595427530));
        string parts = getchildren(vu, StringTable.zd(1595427462));
        string sizes = getchildren(vu, StringTable.zd(1595427514));
        string number = getchild(vu, StringTable.zd(1595419173));
        string label = getchildren(vu, StringTable.zd(1595427477));
        string title = getretext(vu, StringTable.zd(1595426015), StringTable.zd(1595413216));
        string code = getchild(vu, StringTable.zd(1595425997));
        string items = getchildren(vu, StringTable.zd(1595426017));
        string notes = getchildren(vu, StringTable.zd(1595425949));
        string marks = getchildren(vu, StringTable.zd(1595425970));
        string refs = getchildren(vu, StringTable.zd(1595425955));
        string tags = getchildren(vu, StringTable.zd(1595425872));
        string links = getchildren(vu, StringTable.zd(1595425857));

        // ImportNode with deep = true copies each matching child and its whole subtree into the
        // target's document, which AppendChild requires. The source nodes in xresult stay where
        // they are.
        List<XmlNode> vk = XMLQuery.GetMultipleChildren(vu, StringTable.zd(1595425912));
        for (int i = 0; i < vk.Count; i++)
        {
            XmlNode secnode = vk[i];
            XmlNode friendlyname = xparent.OwnerDocument.ImportNode(secnode, true);
            xparent.AppendChild(friendlyname);
        }

        XMLQuery.SetAttribute(xparent, StringTable.zd(1595413167), key);
        XMLQuery.SetAttribute(xparent, StringTable.zd(1595413009), name);
        XMLQuery.SetAttribute(xparent, StringTable.zd(1595419173), number);
        XMLQuery.SetAttribute(xparent, StringTable.zd(1595427477), label);
        XMLQuery.SetAttribute(xparent, StringTable.zd(1595427367), parts);
        XMLQuery.SetAttribute(xparent, StringTable.zd(1595427514), sizes);
        XMLQuery.SetAttribute(xparent, StringTable.zd(1595437985), title);
        XMLQuery.SetAttribute(xparent, StringTable.zd(1595411313), code);
        XMLQuery.SetAttribute(xparent, StringTable.zd(1595437904), category);
        XMLQuery.SetAttribute(xparent, StringTable.zd(1595437888), items);
        // notes, refs and links are written under names different from those they were read from;
        // marks and tags keep their names.
        XMLQuery.SetAttribute(xparent, StringTable.zd(1595425903), notes);
        XMLQuery.SetAttribute(xparent, StringTable.zd(1595425970), marks);
        XMLQuery.SetAttribute(xparent, StringTable.zd(1595425817), refs);
        XMLQuery.SetAttribute(xparent, StringTable.zd(1595425872), tags);
        XMLQuery.SetAttribute(xparent, StringTable.zd(1595425803), links);
    }

    /// <summary>
    /// Flattens values from one node directly below the root into target attributes. Unlike the
    /// nested readers, it does not descend a second level.
    /// </summary>
    private void rdetails()
    {
        string version = XMLQuery.GetAttribute(xresult.DocumentElement, StringTable.zd(1595437837));
        if (TextOption.IsEmpty(version))
        {
            version = XMLQuery.GetAttribute(xresult.DocumentElement, StringTable.zd(1595417955));
        }

        XMLQuery.SetAttribute(xparent, StringTable.zd(1595438202), version);

        XmlNode vu = XMLQuery.GetSingleChild(xresult.DocumentElement, StringTable.zd(1595426051));

        // name, number and code are single child texts, while groups, units, sizes and items are
        // joined lists of repeated children.
        string name = getchild(vu, StringTable.zd(1595427622));
        string number = getchild(vu, StringTable.zd(1595419173));
        string code = getchild(vu, StringTable.zd(1595426097));
        string groups = getchildren(vu, StringTable.zd(1595426092));
        string units = getchildren(vu, StringTable.zd(1595426503));
        string sizes = getchildren(vu, StringTable.zd(1595427514));
        string items = getchildren(vu, StringTable.zd(1595426549));
        string text = getretext(vu, StringTable.zd(1595427118), StringTable.zd(1595413216));

        XMLQuery.SetAttribute(xparent, StringTable.zd(1595413009), name);
        XMLQuery.SetAttribute(xparent, StringTable.zd(1595419173), number);
        XMLQuery.SetAttribute(xparent, StringTable.zd(1595426456), groups);
        XMLQuery.SetAttribute(xparent, StringTable.zd(1595427514), sizes);
        XMLQuery.SetAttribute(xparent, StringTable.zd(1595419299), units);
        XMLQuery.SetAttribute(xparent, StringTable.zd(1595438006), text);
        XMLQuery.SetAttribute(xparent, StringTable.zd(1595411313), code);
        XMLQuery.SetAttribute(xparent, StringTable.zd(1595437888), items);
    }

    /// <summary>
    /// Selects by XPath over the document and returns the trimmed inner text of the first match, or
    /// empty when nothing matches. Example: two matches with texts " a " and "b" give "a".
    /// </summary>
    private string getresult(XmlDocument xresult, string txt)
    {
        string result = string.Empty;
        XmlNode snode = xresult.SelectSingleNode(txt);
        if (snode != null)
        {
            result = snode.InnerText.Trim();
        }

        return result;
    }

    /// <summary>
    /// Node overload: the path is evaluated relative to the given node, so a relative path reads
    /// inside a single member or group.
    /// </summary>
    private string getresult(XmlNode xresult, string txt)
    {
        string result = string.Empty;
        XmlNode snode = xresult.SelectSingleNode(txt);
        if (snode != null)
        {
            result = snode.InnerText.Trim();
        }

        return result;
    }

    /// <summary>
    /// Finds the node with XMLQuery.GetSingleChild rather than XPath. Returns its trimmed inner
    /// text, or empty when no node is found.
    /// </summary>
    private string getchild(XmlNode xresult, string q)
    {
        string result = string.Empty;
        XmlNode snode = XMLQuery.GetSingleChild(xresult, q);
        if (snode != null)
        {
            result = snode.InnerText.Trim();
        }

        return result;
    }

    /// <summary>
    /// Returns one attribute of a child found with XMLQuery.GetSingleChild. The result is empty
    /// when no child is found; otherwise it is whatever XMLQuery.GetAttribute returns.
    /// </summary>
    private string getretext(XmlNode xresult, string q, string txt)
    {
        string result = string.Empty;
        XmlNode snode = XMLQuery.GetSingleChild(xresult, q);
        if (snode != null)
        {
            result = XMLQuery.GetAttribute(snode, txt);
        }

        return result;
    }

    /// <summary>
    /// Document overload: here q is an XPath evaluated over the document, not a child lookup.
    /// </summary>
    private string getretext(XmlDocument xresult, string q, string txt)
    {
        string result = string.Empty;
        XmlNode snode = xresult.SelectSingleNode(q);
        if (snode != null)
        {
            result = XMLQuery.GetAttribute(snode, txt);
        }

        return result;
    }

    /// <summary>
    /// Pairs with getresult(XmlNode): it takes the same relative path, but returns an attribute of
    /// the first match instead of its text.
    /// </summary>
    private string getseltext(XmlNode xresult, string q, string txt)
    {
        string result = string.Empty;
        XmlNode snode = xresult.SelectSingleNode(q);
        if (snode != null)
        {
            result = XMLQuery.GetAttribute(snode, txt);
        }

        return result;
    }

    /// <summary>
    /// Joins the trimmed texts of all matches in document order with the shared separator, with
    /// none before the first or after the last. Example: " a ", "b", "c " give a+sep+b+sep+c. No
    /// matches give empty, and an empty text still takes its slot, so "a", "" give a+sep.
    /// </summary>
    private string getresults(XmlDocument xresult, string txt)
    {
        string result = string.Empty;
        XmlNodeList nlt = xresult.SelectNodes(txt);
        for (int i = 0; i < nlt.Count; i++)
        {
            XmlNode snode = nlt[i];
            if (i == 0)
            {
                result = snode.InnerText.Trim();
            }
            else
            {
                result = result + StringTable.zd(1595420121) + snode.InnerText.Trim();
            }
        }

        return result;
    }

    /// <summary>
    /// Node overload: the path is evaluated relative to the given node, so only matches reachable
    /// from it are joined.
    /// </summary>
    private string getresults(XmlNode xresult, string txt)
    {
        string result = string.Empty;
        XmlNodeList nlt = xresult.SelectNodes(txt);
        for (int i = 0; i < nlt.Count; i++)
        {
            XmlNode snode = nlt[i];
            if (i == 0)
            {
                result = snode.InnerText.Trim();
            }
            else
            {
                result = result + StringTable.zd(1595420121) + snode.InnerText.Trim();
            }
        }

        return result;
    }

    /// <summary>
    /// Uses the same joining rule over the list from XMLQuery.GetMultipleChildren, in that list's
    /// order.
    /// </summary>
    private string getchildren(XmlNode xresult, string q)
    {
        string result = string.Empty;
        List<XmlNode> nlt = XMLQuery.GetMultipleChildren(xresult, q);
        for (int i = 0; i < nlt.Count; i++)
        {
            XmlNode snode = nlt[i];
            if (i == 0)
            {
                result = snode.InnerText.Trim();
            }
            else
            {
                result = result + StringTable.zd(1595420121) + snode.InnerText.Trim();
            }
        }

        return result;
    }

    /// <summary>
    /// Joins one attribute from each matching child instead of its text. Unlike the text helpers,
    /// these values are not trimmed.
    /// </summary>
    private string getchildrentext(XmlNode xresult, string q, string retxt)
    {
        string result = string.Empty;
        List<XmlNode> nlt = XMLQuery.GetMultipleChildren(xresult, q);
        for (int i = 0; i < nlt.Count; i++)
        {
            XmlNode snode = nlt[i];
            if (i == 0)
            {
                result = XMLQuery.GetAttribute(snode, retxt);
            }
            else
            {
                result = result + StringTable.zd(1595420121) + XMLQuery.GetAttribute(snode, retxt);
            }
        }

        return result;
    }

    /// <summary>
    /// Drops the references to the manager, the source and the target. The documents themselves are
    /// untouched, so anything already written to the target stays.
    /// </summary>
    public void Dispose()
    {
        rtrans = null;
        xresult = null;
        xparent = null;
        GC.SuppressFinalize(this);
    }
}
