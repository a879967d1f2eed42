/*
 * List box for a drop-down that fills itself from an item array, selects a default item, and sets
 * WasItemClicked once the user picks an item by clicking or pressing ENTER. The populating flag
 * keeps clicks raised while filling from counting as a pick.
 */
namespace Infragistics.Win
{
    using System;
    using System.ComponentModel.Design;
    using System.ComponentModel;
    using System.Windows.Forms;
    using System.Windows.Forms.Design;

	// List box shown in a drop down that tracks whether an item was chosen
	// with the mouse or the ENTER key.
	[ ToolboxItem(false) ]
	[ System.Runtime.InteropServices.ComVisible(false) ]
    public class DropDownListBox : System.Windows.Forms.ListBox
    {
		private bool wasItemClicked = false;
		private bool populating = false;

        public DropDownListBox(object[] items, object defaultItem, bool sorted)
        {
            this.BorderStyle = BorderStyle.None;
			this.Visible = true;
			this.Sorted = sorted;
			this.Populate(items, defaultItem);
        }
		
		
		public DropDownListBox(object[] items, object defaultItem)
			: this( items, defaultItem, true )
		{
		}

        /// <summary>
        /// Claiming ENTER as an input key lets it reach OnKeyDown.
        /// </summary>
        protected override bool IsInputKey(Keys keyData)
        {
			if ( keyData == Keys.Enter )
				return true;

            return base.IsInputKey(keyData);
        }

        protected override void OnClick(EventArgs e)
        {
			if (!this.populating)
				this.wasItemClicked = true;

            base.OnClick (e);
        }

        protected override void OnKeyDown(KeyEventArgs e)
        {
			// The Enter key selects the current item.
			if ( e.KeyCode == Keys.Enter )
			{
				wasItemClicked = true;
				// Calling base.OnClick raises Click without this class's override; returning skips
				// the base KeyDown handling.
				base.OnClick( EventArgs.Empty );
				return;
			}

            base.OnKeyDown(e);
        }

		public bool WasItemClicked
		{
			get
			{ return this.wasItemClicked; }
		}
		
		private void Populate(object[] items, object defaultItem)
		{
			if ( items == null )
				return;

			this.populating = true;
			
			foreach( object item in items )
				this.Items.Add(item);

			// The index is looked up after all items are added, so it is the sorted position; a
			// missing item gives -1, which clears the selection.
			if ( defaultItem != null )
				this.SelectedIndex = this.Items.IndexOf( defaultItem );
			
			this.populating = false;
		}
    }
}
