/*
 * A WPF dialog that edits four ordered lists of MenuNode objects held by a SequenceHost, each
 * shown in its own grid, and that can also refill all four lists from a service response. The
 * constructor keeps the host and binds every grid straight to one host collection, so the add,
 * edit, remove and move handlers change what the grids show. Each grid has the same set of
 * actions: add or edit through a modal dialog, remove after a yes/no prompt, move one place up or
 * down, and a context-menu handler that enables those actions from the selection's position. Both
 * request buttons send a synchronous request and pass the XML reply to ReadIndicationsResponse,
 * which clears and rebuilds the lists. Closing is cancelled unless the host reports it is loaded.
 */
using Prototype.Business.Model.Lib;
using Prototype.Business.Model.Transport;
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Windows;
using System.Windows.Input;
using System.Windows.Controls;
using System.Xml;

namespace Prototype {
	public sealed partial class DlgNewSequenceStep2 : Window {

		public bool IsDirty = false;

		/// <summary>
		/// Shared host whose four collections every handler below reads and changes; set once in
		/// the constructor.
		/// </summary>
		internal SequenceHost sequence = null;
		private CurstomDateTimeConverter converter = null;

		public DlgNewSequenceStep2(SequenceHost ctx) {

			InitializeComponent();
			Owner = MainWindow.Instance;
			ResizeMode = ResizeMode.NoResize;
			this.sequence = ctx;
			// A missing key leaves the field null, while a resource of another type under this key
			// makes the cast throw.
			converter = (CurstomDateTimeConverter) Resources[ "colDateConverter" ];
			// Runs after InitializeComponent because it uses the named controls, which exist only
			// once the XAML is loaded.
			Initialize();
		}

		private void Initialize() {

			this.chooseSubmissionButton.Visibility = Visibility.Collapsed;
			this.requestButton.Visibility = Visibility.Collapsed;

			// The two request buttons appear only when the host has at least one group; Collapsed
			// also removes them from the layout.
			bool canEdit = (sequence.Groups.Count > 0);

			if ( canEdit ) {
				this.chooseSubmissionButton.Visibility = Visibility.Visible;
				this.requestButton.Visibility = Visibility.Visible;
			}

			// The grids use the host's own collection objects, so Remove, Move, Clear and Add on
			// them show up without rebinding.
			excipientsGrid.ItemsSource = sequence.GetPrimaryItems();
			indicationsGrid.ItemsSource = sequence.GetDefaultItems();
			substancesGrid.ItemsSource = sequence.GetSecondaryItems();
			productsGrid.ItemsSource = sequence.GetColumnItems();
		}

		private void OnBtnCancelClick(object sender, RoutedEventArgs e) {
			this.Close();
		}

		private void OnBtnAddIndicationClick(object sender, RoutedEventArgs e) {

			// Hides rather than closes, so OnWindowClosing and its EnsureLoaded check do not run
			// here; the host's dialog then opens modally.
			this.Hide();
			sequence.SequenceDialog.ShowDialog();
		}

		private void OnBtnAddSubstanceClick(object sender, RoutedEventArgs e) {

			this.Hide();
			sequence.StepDialog.ShowDialog();
		}

		private void OnWindowClosing(object sender, CancelEventArgs e) {

			// Closing goes ahead only when EnsureLoaded returns true; otherwise the window stays
			// open.
			bool hasSeq = sequence.EnsureLoaded();

			if ( !hasSeq ) {
				e.Cancel = true;
				return;
			}
			else
            {
				// The host's reference to this window is cleared before the host's CloseDialogs
				// runs.
				sequence.SequenceStep2Dialog = null;
				sequence.CloseDialogs();
			}
		}

		private void btnAddIchIndication_Click(object sender, RoutedEventArgs e) {
			
			// A null node opens the dialog for a new entry; the edit handler passes the selected
			// node instead.
			DlgAddEditIchIndication diag = new DlgAddEditIchIndication(sequence , null);
			diag.ShowDialog();
        }

		private void btnEditIchIndication_Click(object sender, RoutedEventArgs e) {

			// The grid rows are the host's MenuNode objects, so the selected item casts straight
			// to MenuNode.
			MenuNode selItem = (MenuNode) indicationsGrid.SelectedItem;

			if ( selItem == null )
				return;

			DlgAddEditIchIndication diag = new DlgAddEditIchIndication(sequence, selItem);
			diag.ShowDialog();
		}

		private void btnRemoveIchIndication_Click(object sender, RoutedEventArgs e) {

			try {

				MenuNode selItem = (MenuNode) indicationsGrid.SelectedItem;

				if ( selItem == null )
					return;

				// The prompt shows the node's GetLevel value, the field that
				// ReadIndicationsResponse fills from the "indication" attribute.
				string msg = "Remove WHO ATC antineoplastic and immunomodulating agents indication" + "\n" + selItem.GetLevel() + "?";
				bool result = MessageDialog.ConfirmYesNo(msg);
				if ( result == true ) {
					sequence.GetDefaultItems().Remove(selItem);
				}
			}
			catch( Exception ) {
			}
		}

		private void btnDeSelectIchIndication_Click(object sender, RoutedEventArgs e) {

			try {

				MenuNode selItem = (MenuNode) indicationsGrid.SelectedItem;

				if ( selItem == null )
					return;

				// Moves the node one place down. At the last index, e.g. 2 of 3 items, Move(2, 3)
				// throws ArgumentOutOfRangeException, the empty catch swallows it, and the order
				// stays as it was.
				int ind = sequence.GetDefaultItems().IndexOf(selItem);
				sequence.GetDefaultItems().Move(ind, ind + 1);
			}
			catch( Exception ) {
			}
		}

		private void btnSelectIchIndication_Click(object sender, RoutedEventArgs e) {

			try {

				MenuNode selItem = (MenuNode) indicationsGrid.SelectedItem;

				if ( selItem == null )
					return;

				// Moves one place up. At index 0, Move(0, -1) throws, the catch swallows it, and
				// nothing changes.
				int ind = sequence.GetDefaultItems().IndexOf(selItem);
				sequence.GetDefaultItems().Move(ind, ind - 1);
			}
			catch( Exception ) {
			}
		}

		private void IchIndicationsHolder_MouseRightButtonDown(object sender, ContextMenuEventArgs e) {

			MenuNode selItem = ( MenuNode ) indicationsGrid.SelectedItem;
			// Every item starts disabled so that a stale state from an earlier right-click is
			// never kept.
			editIndicationMenuItem.IsEnabled = false;
			deleteIndicationMenuItem.IsEnabled = false;

			moveIndicationDownMenuItem.IsEnabled = false;
			moveIndicationUpMenuItem.IsEnabled = false;

			if ( selItem != null ) {

				editIndicationMenuItem.IsEnabled = true;
				deleteIndicationMenuItem.IsEnabled = true;

				int ind = sequence.GetDefaultItems().IndexOf(selItem);

				// Example with 4 items: index 3 enables Up (3 > 0) but not Down (3 < 3 fails);
				// index 0 enables Down only.
				if (ind > 0 ) {
					moveIndicationUpMenuItem.IsEnabled = true;
				}

				// The ind >= 0 test keeps Down disabled when IndexOf returns -1 because the
				// selected node is not in the collection.
				if ( ind >=0 && ind < sequence.GetDefaultItems().Count - 1 ) {
					moveIndicationDownMenuItem.IsEnabled = true;
				}
			}
		}

		private void btnAddIchExcipient_Click(object sender, RoutedEventArgs e) {
			
			DlgAddEditIchExcipient diag = new DlgAddEditIchExcipient(sequence, null);
			diag.ShowDialog();
		}

		private void btnEditIchExcipient_Click(object sender, RoutedEventArgs e) {
			
			MenuNode selItem = ( MenuNode ) excipientsGrid.SelectedItem;

			if ( selItem == null )
				return;

			DlgAddEditIchExcipient diag = new DlgAddEditIchExcipient(sequence, selItem);
			diag.ShowDialog();
		}

		private void btnRemoveIchExcipient_Click(object sender, RoutedEventArgs e) {
			
			try {

				MenuNode selItem = (MenuNode) excipientsGrid.SelectedItem;

				if ( selItem == null )
					return;

				// Excipient nodes are named by ExcipientName, which ReadIndicationsResponse sets
				// from the "excipient" attribute.
				string msg = "Remove ectd excipiet" + "\n" + selItem.ExcipientName + "?";
				bool result = MessageDialog.ConfirmYesNo(msg);
				if ( result == true ) {
					sequence.GetPrimaryItems().Remove(selItem);
				}
			}
			catch( Exception ) {
			}
		}

		private void btnDeSelectIchExcipient_Click(object sender, RoutedEventArgs e) {
			
			try {

				MenuNode selItem = (MenuNode) excipientsGrid.SelectedItem;

				if ( selItem == null )
					return;

				// Same move-down rule as for indications: a move past the end throws inside the
				// try and is ignored.
				int ind = sequence.GetPrimaryItems().IndexOf(selItem);
				sequence.GetPrimaryItems().Move(ind, ind + 1);
			}
			catch( Exception ) {

			}
		}

		private void btnSelectIchExcipient_Click(object sender, RoutedEventArgs e) {

			try {

				MenuNode selItem = (MenuNode) excipientsGrid.SelectedItem;

				if ( selItem == null )
					return;

				int ind = sequence.GetPrimaryItems().IndexOf(selItem);
				sequence.GetPrimaryItems().Move(ind, ind - 1);
			}
			catch( Exception ) {

			}
		}

		/// <summary>
		/// Same enabling rule as the indication menu, applied to the primary collection behind
		/// excipientsGrid.
		/// </summary>
		private void mclIchExcipientsHolder_MouseRightDown(object sender, ContextMenuEventArgs e) {
			
			MenuNode selItem = ( MenuNode ) excipientsGrid.SelectedItem;

			editExcipientMenuItem.IsEnabled = false;
			deleteExcipientMenuItem.IsEnabled = false;
			moveExcipientDownMenuItem.IsEnabled = false;
			moveExcipientUpMenuItem.IsEnabled = false;

			if ( selItem != null ) {

				editExcipientMenuItem.IsEnabled = true;
				deleteExcipientMenuItem.IsEnabled = true;

				int ind = sequence.GetPrimaryItems().IndexOf(selItem);

				if ( ind > 0 ) {
					moveExcipientUpMenuItem.IsEnabled = true;
				}

				if ( ind >= 0 && ind < sequence.GetPrimaryItems().Count - 1 ) {

					moveExcipientDownMenuItem.IsEnabled = true;
				}
			}
		}

		private void btnAddIchSubstance_Click(object sender, RoutedEventArgs e) {
			
			DlgAddEditIchSubstance diag = new DlgAddEditIchSubstance(sequence, null);
			diag.ShowDialog();
		}

		private void btnEditIchSubstance_Click(object sender, RoutedEventArgs e) {
			
			MenuNode selItem = ( MenuNode ) substancesGrid.SelectedItem;

			if ( selItem == null )
				return;

			DlgAddEditIchSubstance diag = new DlgAddEditIchSubstance(sequence, selItem);
			diag.ShowDialog();
		}

		private void btnRemoveIchSubstance_Click(object sender, RoutedEventArgs e) {
			
			try {

				MenuNode selItem = (MenuNode) substancesGrid.SelectedItem;

				if ( selItem == null )
					return;

				// Substance nodes show GetOrder, which ReadIndicationsResponse fills from the
				// "atc" attribute.
				string msg = "Remove WHO INN substance" + "\n" + selItem.GetOrder() + "?";

				bool result = MessageDialog.ConfirmYesNo(msg);
				if ( result == true ) {
					sequence.GetSecondaryItems().Remove(selItem);
				}
			}
			catch( Exception ) {
			}
		}

		private void btnDeSelectIchSubstance_Click(object sender, RoutedEventArgs e) {

			try {

				MenuNode selItem = (MenuNode) substancesGrid.SelectedItem;

				if ( selItem == null )
					return;

				int ind = sequence.GetSecondaryItems().IndexOf(selItem);
				sequence.GetSecondaryItems().Move(ind, ind + 1);
			}
			catch( Exception ) {
			}
		}

		private void btnSelectIchSubstance_Click(object sender, RoutedEventArgs e) {

			try {

				MenuNode selItem = (MenuNode) substancesGrid.SelectedItem;

				if ( selItem == null )
					return;

				int ind = sequence.GetSecondaryItems().IndexOf(selItem);
				sequence.GetSecondaryItems().Move(ind, ind - 1);
			}
			catch( Exception ) {
			}
		}

		private void IchSubtancesHold_MouseRightButtonDown(object sender, ContextMenuEventArgs e) {
			
			MenuNode selItem = ( MenuNode ) substancesGrid.SelectedItem;
			editSubstanceMenuItem.IsEnabled = false;
			deleteSubstanceMenuItem.IsEnabled = false;
			moveSubstanceDownMenuItem.IsEnabled = false;
			moveSubstanceUpMenuItem.IsEnabled = false;

			if ( selItem != null ) {
				editSubstanceMenuItem.IsEnabled = true;
				deleteSubstanceMenuItem.IsEnabled = true;

				int ind = sequence.GetSecondaryItems().IndexOf(selItem);

				if ( ind > 0 ) {
					moveSubstanceUpMenuItem.IsEnabled = true;
				}

				// Same rule as the other menus: Down needs a node that is in the list and is not
				// the last one.
				if ( ind >=0 && ind < sequence.GetSecondaryItems().Count - 1 ) {
					moveSubstanceDownMenuItem.IsEnabled = true;
				}
			}
		}

		private void btnAddIchProduct_Click(object sender, RoutedEventArgs e) {
			
			DlgAddEditIchProduct diag = new DlgAddEditIchProduct(sequence, null);
			diag.ShowDialog();
		}

		private void btnEditIchProduct_Click(object sender, RoutedEventArgs e) {
			
			MenuNode selItem = ( MenuNode ) productsGrid.SelectedItem;

			if ( selItem == null )
				return;

			DlgAddEditIchProduct diag = new DlgAddEditIchProduct(sequence, selItem);
			diag.ShowDialog();
		}

		private void btnRemoveIchProduct_Click(object sender, RoutedEventArgs e) {
			
			try {

				MenuNode selItem = (MenuNode) productsGrid.SelectedItem;

				if ( selItem == null )
					return;

				// Product nodes show GetTitle, which ReadIndicationsResponse fills from the
				// "productcode" attribute.
				string msg = "Remove indication" + "\n" + selItem.GetTitle() + "?";

				bool result = MessageDialog.ConfirmYesNo(msg);
				if ( result == true ) {
					sequence.GetColumnItems().Remove(selItem);
				}
			}
			catch( Exception ) {
			}
		}

		private void btnDeSelectIchProduct_Click(object sender, RoutedEventArgs e) {
			
			try {

				MenuNode selItem = (MenuNode) productsGrid.SelectedItem;

				if ( selItem == null )
					return;

				int ind = sequence.GetColumnItems().IndexOf(selItem);
				sequence.GetColumnItems().Move(ind, ind + 1);
			}
			catch( Exception ) {

			}
		}

		private void btnSelectIchProduct_Click(object sender, RoutedEventArgs e) {

			try {

				MenuNode selItem = (MenuNode) productsGrid.SelectedItem;

				if ( selItem == null )
					return;

				int ind = sequence.GetColumnItems().IndexOf(selItem);
				sequence.GetColumnItems().Move(ind, ind - 1);
			}
			catch( Exception ) {

			}
		}

		private void IchProductsHolder_MouseRightButtonDown(object sender, ContextMenuEventArgs e) {
			
			MenuNode selItem = ( MenuNode ) productsGrid.SelectedItem;
			editProductMenuItem.IsEnabled = false;
			deleteProductMenuItem.IsEnabled = false;
			moveProductDownMenuItem.IsEnabled = false;
			moveProductUpMenuItem.IsEnabled = false;

			if ( selItem != null ) {
				editProductMenuItem.IsEnabled = true;
				deleteProductMenuItem.IsEnabled = true;

				int ind = sequence.GetColumnItems().IndexOf(selItem);

				if ( ind > 0 ) {
					moveProductUpMenuItem.IsEnabled = true;
				}

				if ( ind >= 0 && ind < sequence.GetColumnItems().Count - 1 ) {
					moveProductDownMenuItem.IsEnabled = true;
				}
			}
		}

	private void BtnExportSubmissionClick(object sender, RoutedEventArgs e)
	{

			// The request is sent only when the chooser returns true; cancelling it leaves the
			// lists unchanged.
			ChooseSubmission fdSumission = new ChooseSubmission(this, this.sequence.Groups);
		if (fdSumission.ShowDialog() == true)
		{

				// The button is disabled and the busy cursor set while SendRequest runs; both are
				// reset after the response is handled.
				chooseSubmissionButton.IsEnabled = false;
			Cursor = Cursors.AppStarting;
			var request = new RequestGenerator(PrototypeModules.Sequences, PrototypeAction.ExportSeqReqData, "Create sequence control settings");
			request.AddItem("AppID", sequence.Identifier);
			request.AddItem("pass", sequence.Key);
			// The submission name picked in the chooser goes into the request; the handler below
			// sends the same request without it.
			request.AddItem("submissionType", fdSumission.SelectedSeqName);
			var transport = new ServiceRequestHandler();
			var response = transport.SendRequest(request, true);

			// The lists are rebuilt only on success, so a failed request leaves the current
			// entries in place.
			if (response.IsSuccess)
			{
				ReadIndicationsResponse(response.Response);
			}
			Cursor = null;
				chooseSubmissionButton.IsEnabled = true;
		}
	}

		private void BtnExtractFromPublished(object sender, RoutedEventArgs e)
		{
			requestButton.IsEnabled = false;
			Cursor = Cursors.AppStarting;
			// Same module and action as the export handler, but with a different third argument
			// and no chooser step.
			var request = new RequestGenerator(PrototypeModules.Sequences, PrototypeAction.ExportSeqReqData, "LOAD_SEQUENCE_DUPLICATE_INFO");
			request.AddItem("AppID", sequence.Identifier);
			request.AddItem("pass", sequence.Key);
			var transport = new ServiceRequestHandler();
			var response = transport.SendRequest(request, true);
			if (response.IsSuccess)
			{
				ReadIndicationsResponse(response.Response);
			}
			Cursor = null;
			requestButton.IsEnabled = true;
		}

		private void ReadIndicationsResponse(string resp)
		{
			System.Xml.XmlDocument docRespo = new System.Xml.XmlDocument();
			// With no resolver, LoadXml does not fetch external DTDs or entities referenced by the
			// response.
			docRespo.XmlResolver = null;
			// LoadXml throws on malformed XML before any list is cleared, so a bad reply leaves
			// all four lists as they were.
			docRespo.LoadXml(resp);
			var _bro = new eCTDQuery();

			// All four lists are emptied, so the response fully replaces what the user had
			// entered.
			this.sequence.GetColumnItems().Clear();
			this.sequence.GetSecondaryItems().Clear();
			this.sequence.GetPrimaryItems().Clear();
			this.sequence.GetDefaultItems().Clear();

			// Maps each excipient's "id" attribute to its node so product elements can link
			// excipients whatever their order in the document.
			Dictionary<string, MenuNode> substDictLink = new Dictionary<string, MenuNode>();

			// The first pass reads only excipient elements, so every id is known before the second
			// pass handles products.
			for (int i = 0; i < docRespo.DocumentElement.ChildNodes.Count; i++)
			{
				XmlNode nmNode = docRespo.DocumentElement.ChildNodes[i];


				if (TextOption.TextEquals(nmNode.Name, "excipient"))
				{
					MenuNode _ind = new MenuNode();
					string nId = XMLQuery.GetAttribute(nmNode, "id");
					_ind.ExcipientName = XMLQuery.GetAttribute(nmNode, "excipient");
					_ind.SetNote(_bro.Get64BitFolderName(_ind.ExcipientName));
					this.sequence.GetPrimaryItems().Add(_ind);
					// Dictionary.Add throws on a duplicate id after the node is already in the
					// list, so the exception leaves the rest of the response unread and the lists
					// only partly rebuilt.
					substDictLink.Add(nId, _ind);
				}
			}

			// The second pass handles indication, substance and product elements; elements with
			// any other name are skipped.
			for (int i = 0; i < docRespo.DocumentElement.ChildNodes.Count; i++)
			{
				XmlNode nmNode = docRespo.DocumentElement.ChildNodes[i];

				if (TextOption.TextEquals(nmNode.Name, "indication"))
				{
					MenuNode _ind = new MenuNode();
					_ind.SetLevel(XMLQuery.GetAttribute(nmNode, "indication"));
					_ind.SetFlags(_bro.Get64BitFolderName(_ind.GetLevel()));
					this.sequence.GetDefaultItems().Add(_ind);
				}

				else if (TextOption.TextEquals(nmNode.Name, "substance"))
				{
					MenuNode _subst = new MenuNode();
					_subst.SetOrder(XMLQuery.GetAttribute(nmNode, "atc"));
					_subst.SetIcon(XMLQuery.GetAttribute(nmNode, "substance"));
					// The two attributes are joined with '(' before deriving the target; with atc
					// "X" and substance "Y" the input is "X(Y".
					string sfol = _subst.GetOrder() + '(' + _subst.GetIcon();
					_subst.SetTarget(_bro.Get64BitFolderName(sfol));
					this.sequence.GetSecondaryItems().Add(_subst);
				}

				else if (TextOption.TextEquals(nmNode.Name, "product"))
				{
					MenuNode _prod = new MenuNode();
					_prod.SetTitle(XMLQuery.GetAttribute(nmNode, "productcode"));
					_prod.SetLink(XMLQuery.GetAttribute(nmNode, "productname"));
					_prod.SetIcon(XMLQuery.GetAttribute(nmNode, "substance"));
					_prod.SetSource(XMLQuery.GetAttribute(nmNode, "source"));
					var stringSplitter = XMLQuery.GetAttribute(nmNode, "linkexcipient");
					// The "linkexcipient" attribute holds excipient ids separated by "*".
					var linkEscepints = TextOption.ParseStringComponentsFromDelimeter(stringSplitter, "*", true);
					_prod.SetChildren(new List<MenuNode>());

					for (int l = 0; l < linkEscepints.Count; l++)
					{
						string thisKey = linkEscepints[l];

						// Ids with no matching excipient are skipped: for "e1*e3" where only e1
						// was read, the product gets one child.
						if (substDictLink.ContainsKey(thisKey))
						{
							var ind = substDictLink[thisKey];
							// The child is the same node object that sits in the primary list, not
							// a copy, so edits to the excipient show through the product too.
							_prod.GetChildren().Add(ind);
						}
					}

					// Code, name and substance are joined with '(' as in the substance case; "P",
					// "N" and "S" give "P(N(S".
					string cap = _prod.GetTitle() + '(' + _prod.GetLink() + '(' + _prod.GetIcon();
					_prod.SetGroup(_bro.Get64BitFolderName(cap));
					this.sequence.GetColumnItems().Add(_prod);
				}
			}
		}
	}


}
