using System;
using System.ComponentModel;
using System.ComponentModel.Design;
using System.Reflection;
using System.Drawing;
using System.Windows.Forms;
using System.Windows.Forms.Design;
using System.Globalization;



namespace Infragistics.Shared
{
	/// <summary>
	/// Used for keyed objects whose key is
	/// treated as part of the object's settings
	/// and may be designer visible.
	/// </summary>
	public abstract class KeyedSubObjectsCollectionBase : SubObjectsCollectionBase
	{
		#region Base Class Overrides

		#region All
		/// <summary>
		/// Returns an array of all of the objects in the collection
		/// </summary>
		[DesignerSerializationVisibility(System.ComponentModel.DesignerSerializationVisibility.Hidden)]
		[Browsable(false)]
		public override object[] All
		{
			get
			{
				return base.All;
			}
			set
			{
                // Assigning to a read-only collection throws before anything is cleared, so its
                // contents stay intact.
                if (this.IsReadOnly)
                    throw new NotSupportedException();

				try 
				{					
					// Existing items are dropped straight from List. Only the incoming items go
					// through InternalAdd, so each one is key-checked against the items added
					// before it.
					this.List.Clear();					
					if ( null != value && value.Length > 0 )
					{
						// Each element is cast to IKeyedSubObject. An element of another type
						// throws InvalidCastException, and a null element makes InternalAdd throw,
						// so the items added before it stay in the collection.
						foreach ( IKeyedSubObject obj in value )
						{
							this.InternalAdd( obj );
						}

					}
				}
				finally
				{
					
				}
			}
		}
		#endregion // All

        #region CreateArray
        /// <summary>
		/// Returns an array of the indicated type
		/// </summary>
		/// <returns>The new array</returns>
		protected override object[] CreateArray()
		{
			// The element type is IKeyedSubObject and the array is sized to the current Count.
			return new IKeyedSubObject[this.Count];
		}
		#endregion // CreateArray
		#endregion // Base Class Overrides

		#region Base Class (SubObjectsCollectionBase) Overrides
		/// <summary>
		/// CopyTo
		/// </summary>
		/// <param name="array"></param>
		/// <param name="index"></param>
		public virtual void CopyTo(IKeyedSubObject[] array, int index)
		{
			this.List.CopyTo(array, index);
		}
		#endregion // Base Class (SubObjectsCollectionBase) Overrides

		#region KeyedSubObjectBase specific

		#region KeyedSubObjectsCollectionEditor Class
		/// <summary>
		/// UITypeEditor for the <see cref="KeyedSubObjectsCollectionBase">KeyedSubObjectsCollectionBase</see>
		/// class.
		/// </summary>
		public class KeyedSubObjectsCollectionEditor : System.ComponentModel.Design.CollectionEditor
		{
			/// <summary>
			/// Constructor to create a UITypeEditor for <see cref="KeyedSubObjectsCollectionBase">KeyedSubObjectsCollectionBase</see>.
			/// </summary>
			/// <param name="type">Data type this editor can edit</param>
			/// <returns></returns>
			public KeyedSubObjectsCollectionEditor( Type type ) : base(type)
			{
			}

			/// <summary>
			/// Creates objects belonging to the <see cref="KeyedSubObjectsCollectionBase">KeyedSubObjectsCollectionBase</see> 
			/// collection.  Prompts the user for an appropriate key.
			/// </summary>
			/// <param name="itemType"></param>
			/// <returns></returns>
			protected override object CreateInstance( Type itemType )
			{
				KeyedSubObjectsCollectionBase keyedCollection = null;
				string defaultKey = null;

				// The key dialog is shown only for keyed item types. For other types defaultKey
				// stays null and creation falls through to the constructor logic below.
				if ( itemType != null && typeof(IKeyedSubObject).IsAssignableFrom(itemType) )
				{
					if ( this.Context != null && this.Context.Instance != null && this.Context.PropertyDescriptor != null )
					{
						// The collection is found by reading the edited property from its owner.
						// If that value is not a KeyedSubObjectsCollectionBase, no dialog is
						// shown.
						keyedCollection = this.Context.PropertyDescriptor.GetValue(this.Context.Instance) as KeyedSubObjectsCollectionBase;
					}

					// When the designer offers IUIService, the dialog is shown through it and
					// parented to the designer. Otherwise it is shown as a plain modal form.
					IUIService uiService = this.Context == null ? null : this.Context.GetService(typeof(IUIService)) as IUIService;

					if ( keyedCollection != null )
					{
						DialogResult result = DialogResult.OK;

						using ( KeyedSubObjectDialog dlg = new KeyedSubObjectDialog(itemType, keyedCollection ) )
						{
							dlg.StartPosition = FormStartPosition.CenterParent;

							if ( uiService != null )
							{
								result = uiService.ShowDialog(dlg);
							}
							else
							{
								result = dlg.ShowDialog();
							}

							// The key is read before the using block disposes the dialog.
							defaultKey = dlg.Key;
						}

						// If the dialog is not confirmed, null is returned and no instance is
						// created.
						if ( result != DialogResult.OK )
						{
							return null;
						}
					}
				}


				object newObject;
				// Types that have only a (string) constructor get the key passed in. defaultKey is
				// null when no dialog was shown.
				if ( null == itemType.GetConstructor( System.Type.EmptyTypes ) 
					&& null != itemType.GetConstructor( new Type[] { typeof(string) } ) )
				{
					newObject = Activator.CreateInstance( itemType, new object[] { defaultKey } );
				}
				else
				{
					newObject = base.CreateInstance( itemType );

					// Types with a parameterless constructor get the key set afterwards, and only
					// when the dialog supplied one.
					if ( defaultKey != null )
					{
						IKeyedSubObject keyed = newObject as IKeyedSubObject;
						if ( keyed != null )
							keyed.Key = defaultKey;
					}
				}

				return newObject;
			}
			
			#region KeyedSubObjectDialog
			/// <summary>
			/// KeyedSubObjectDialog.
			/// </summary>
			protected class KeyedSubObjectDialog : Form
			{
				private System.Windows.Forms.Button btnOk;
				private System.Windows.Forms.Button btnCancel;
				private System.Windows.Forms.TextBox txtNewKey;
				private System.Windows.Forms.Label lblNewKey;
				private System.Windows.Forms.ErrorProvider errorProvider;

				private KeyedSubObjectsCollectionBase keyedCollection;
				/// <summary>
				/// IContainer used by the component.
				/// </summary>
				private System.ComponentModel.Container components = null;

				/// <summary>
				/// KeyedSubObjectDialog Constructor
				/// </summary>
				/// <param name="itemType"></param>
				/// <param name="keyedCollection"></param>
				public KeyedSubObjectDialog(Type itemType, KeyedSubObjectsCollectionBase keyedCollection)
				{
					if ( null == keyedCollection )
						throw new ArgumentNullException("keyedCollection");

					this.keyedCollection = keyedCollection;

					InitializeComponent();

					this.MaximizeBox = true;
					this.MinimizeBox = true;
					this.ControlBox = true;
					this.FormBorderStyle = FormBorderStyle.FixedDialog;
					this.MaximizeBox = false;
					this.MinimizeBox = false;

					// hard-coded for localization
					this.Text = SR.GetString("NewKeyedSubObjectDialog_Title", itemType.Name);
					this.lblNewKey.Text = SR.GetString("NewKeyedSubObjectDialog_EnterKeyLabel");
					this.btnCancel.Text = SR.GetString("NewKeyedSubObjectDialog_Cancel");
					this.btnOk.Text = SR.GetString("NewKeyedSubObjectDialog_Ok");
				}
				/// <summary>
				/// Overridden to clean up our <see cref="components">components</see>
				/// </summary>
				/// <param name="disposing"></param>
				protected override void Dispose( bool disposing )
				{
					if( disposing && ( components != null ) )
					{
						components.Dispose();
					}
					base.Dispose( disposing );
				}

				#region Windows Form Designer generated code
				/// <summary>
				/// Required method for Designer support - do not modify
				/// the contents of this method with the code editor.
				/// </summary>
				private void InitializeComponent()
				{
					this.txtNewKey = new System.Windows.Forms.TextBox();
					this.btnOk = new System.Windows.Forms.Button();
					this.btnCancel = new System.Windows.Forms.Button();
					this.lblNewKey = new System.Windows.Forms.Label();
					this.errorProvider = new System.Windows.Forms.ErrorProvider();
					this.SuspendLayout();
					// 
					// txtNewKey
					// 
					this.txtNewKey.Location = new System.Drawing.Point(8, 24);
					this.txtNewKey.Name = "txtNewKey";
					this.txtNewKey.Size = new System.Drawing.Size(312, 20);
					this.txtNewKey.TabIndex = 1;
					this.txtNewKey.Text = "";
					this.txtNewKey.TextChanged += new System.EventHandler(this.txtNewKey_TextChanged);
					this.txtNewKey.Validating += new System.ComponentModel.CancelEventHandler(this.txtNewKey_Validating);
					// 
					// Ok
					// 
					this.btnOk.DialogResult = System.Windows.Forms.DialogResult.OK;
					this.btnOk.Location = new System.Drawing.Point(168, 52);
					this.btnOk.Name = "btnOk";
					this.btnOk.Size = new System.Drawing.Size(72, 24);
					this.btnOk.TabIndex = 2;
					this.btnOk.Text = "OK";
					// 
					// Cancel
					// 
					this.btnCancel.CausesValidation = false;
					this.btnCancel.DialogResult = System.Windows.Forms.DialogResult.Cancel;
					this.btnCancel.Location = new System.Drawing.Point(248, 52);
					this.btnCancel.Name = "btnCancel";
					this.btnCancel.Size = new System.Drawing.Size(72, 24);
					this.btnCancel.TabIndex = 3;
					this.btnCancel.Text = "Cancel";
					// 
					// lblNewKey
					// 
					this.lblNewKey.AutoSize = true;
					this.lblNewKey.Location = new System.Drawing.Point(8, 8);
					this.lblNewKey.Name = "lblNewKey";
					this.lblNewKey.Size = new System.Drawing.Size(57, 13);
					this.lblNewKey.TabIndex = 0;
					this.lblNewKey.Text = "&Enter Key:";
					// 
					// errorProvider
					// 
					this.errorProvider.DataMember = null;
					// 
					// NewKeyedSubObjectDialog
					// 
					this.AcceptButton = this.btnOk;
					this.AutoScaleBaseSize = new System.Drawing.Size(5, 13);
					this.CancelButton = this.btnCancel;
					this.CausesValidation = false;
					this.ClientSize = new System.Drawing.Size(328, 82);
					this.Controls.AddRange(new System.Windows.Forms.Control[] {this.lblNewKey,
																				  this.btnOk,
																				  this.txtNewKey,
																				  this.btnCancel});
					this.Name = "KeyedSubObjectDialog";
					this.Text = "New {0}";
					this.ResumeLayout(false);

				}

				#endregion

				private void txtNewKey_TextChanged(object sender, System.EventArgs e)
				{
					
				}
				/// <summary>
				/// Cancelling keeps focus in the textbox. btnCancel has CausesValidation false, so
				/// pressing Cancel never runs this check.
				/// </summary>
				private void txtNewKey_Validating(object sender, System.ComponentModel.CancelEventArgs e)
				{
					string errorMessage;
					if( false == this.IsKeyValid( out errorMessage ) )
					{
						e.Cancel = true;
						// The error icon is attached to the label, not to the textbox.
						errorProvider.SetError( this.lblNewKey, errorMessage );
					}
					else
					{
						errorProvider.SetError( this.lblNewKey, null );
					}
				}

				private bool IsKeyValid( out string errorMessage )
				{
					try
					{
						// No ignore object is passed, so the key is checked against every existing
						// item. Any exception's message becomes the error text.
						this.keyedCollection.ValidateKey( this.txtNewKey.Text );
						
						errorMessage = null;
						return true;
					}
					catch ( Exception ex )
					{
						errorMessage = ex.Message;
						return false;
					}
						
				}

				/// <summary>
				/// Gets the string typed into the textbox.
				/// </summary>
				public string Key
				{
					get 
					{
						return this.txtNewKey.Text;	
					}
				}
			}
			#endregion // KeyedSubObjectDialog
		}
		#endregion // KeyedSubObjectsCollectionEditor Class

		#region ValidateKey Methods

		#region ValidateKey(key)

		/// <summary>
		/// Checks for empty, null and duplicate keys.
		/// </summary>
		/// <param name="key">Key to validate.</param>
		/// <returns></returns>
		protected internal void ValidateKey( string key )
		{
			this.ValidateKey( key, null );
		}
		#endregion // ValidateKey(key)

		#region ValidateKey(key,ignoreObject)
		/// <summary>
		/// Checks for empty, null and duplicate keys.
		/// </summary>
		/// <param name="key">Key to validate.</param>
		/// <param name="ignoreObject">Will not check key for duplicates against ignoredObject.</param>
		/// <returns></returns>
		protected internal void ValidateKey( string key, IKeyedSubObject ignoreObject )
		{
			// A null or empty key is rejected only when AllowEmptyKeys is false. Accepted empty
			// keys still go on to the duplicate check.
			if ( key == null || key.Length < 1 )
			{
				if ( !this.AllowEmptyKeys ) 
				{
					throw new ArgumentException(SR.GetString("LE_ArgumentException_12"), SR.GetString("LE_ArgumentException_14") );
				}
			}

			// When duplicates are allowed, ignoreObject plays no part.
			if ( !this.AllowDuplicateKeys )
			{
				this.ValidateKeyDoesNotExist( key, ignoreObject );
			}

		}
		#endregion // ValidateKey(key,ignoreObject)

		#region ValidateKeyDoesNotExist(key)
		/// <summary>
		/// Checks for empty, null and duplicate keys.
		/// </summary>
		/// <param name="key">Key to validate.</param>
		/// <returns></returns>
		protected internal void ValidateKeyDoesNotExist( string key )
		{
			this.ValidateKeyDoesNotExist( key, null );
		}
		#endregion // ValidateKeyDoesNotExist(key)
		//
		#region ValidateKeyDoesNotExist(key,ignoreObject)
		/// <summary>
		/// Checks for empty, null and duplicate keys.
		/// </summary>
		/// <param name="key">Key to validate.</param>
		/// <param name="ignoreObject">Will not check key for duplicates against ignoredObject.</param>
		/// <returns></returns>
		protected internal virtual void ValidateKeyDoesNotExist( string key, IKeyedSubObject ignoreObject )
		{

			// IndexOf never matches an empty key, so duplicate empty keys can only be caught by
			// this scan. By default AllowMultipleEmptyKeys equals AllowEmptyKeys (true), so the
			// scan is skipped.
			if ( ( key == null || key.Length == 0 ) &&
				!this.AllowMultipleEmptyKeys )
			{
				for (int i=0, count=this.List.Count;i<count;++i)
				{
					string otherKey = ((KeyedSubObjectBase)this.List[i]).Key;
					if (otherKey == null || otherKey.Length <= 0)
						if (this.List[i] != ignoreObject) 
							throw new ArgumentException(SR.GetString("LE_ArgumentException_15")); 
				}
			}

			// This lookup ignores case and uses the current culture. For example, adding "NAME"
			// fails when "Name" already exists.
			int index = this.IndexOf( key, false );

			if ( index < 0 )
			{
				return;
			}
			else if(null != ignoreObject)
			{
				// A match on ignoreObject itself is allowed. This lets an item keep its own key or
				// change only its case. Exceptions here are swallowed and fall through to the
				// duplicate error.
				try
				{
					if(index == this.IndexOf(ignoreObject))
						return;
				}
				catch(Exception){}
			}
			

			throw new ArgumentException(SR.GetString("LE_ArgumentException_13"), SR.GetString("LE_ArgumentException_14") );
		}
		#endregion // ValidateKeyDoesNotExist(key,ignoreObject)

		#endregion // ValidateKey Methods

		#region AllowDuplicateKeys
		/// <summary>
		/// Returns false.
		/// </summary>
		public virtual bool AllowDuplicateKeys
		{
			get
			{
				// Overrides returning true skip every duplicate check in ValidateKey.
				return false;
			}
		}
		#endregion // AllowDuplicateKeys

		#region AllowEmptyKeys
		/// <summary>
		/// Returns true.
		/// </summary>
		public virtual bool AllowEmptyKeys
		{
			get
			{
				return true;
			}
		}
		#endregion // AllowEmptyKeys

		#region AllowMultipleEmptyKeys
		/// <summary>
		/// Returns AllowEmptyKeys.
		/// </summary>
		protected virtual bool AllowMultipleEmptyKeys
		{
			get
			{
				// Follows AllowEmptyKeys unless overridden separately.
				return this.AllowEmptyKeys;
			}
		}
		#endregion // AllowMultipleEmptyKeys

		#region Contains
		/// <summary>
		/// Determines whether the specified object is in the collection.
		/// </summary>
		/// <returns>True if the object exists in this collection.</returns>
		public bool Contains(IKeyedSubObject value)
		{
			return this.List.Contains(value);
		}
		#endregion // Contains

		#region IndexOf
		
		#region IndexOf(IKeyedSubObject)
		/// <summary>
		/// Retrieves the index position of the specified object reference.
		/// </summary>
		/// <param name="value">The object to find.</param>
		/// <returns>Returns the index position of the indicated object or -1 if it is not found in the collection.</returns>
		public int IndexOf(IKeyedSubObject value)
		{
			return this.List.IndexOf(value);
		}
		#endregion // IndexOf(IKeyedSubObject)

		#region internal IndexOf(string, useStringInterment)
		/// <summary>
		/// Retrieves the index position of the specified object reference.
		/// </summary>
		/// <param name="key">Reference of object to find</param>
		/// <returns>Index position in collection</returns>
		private int IndexOf( string key, bool useStringInternment )
		{
			// Null or empty keys never match any item.
			if ( key == null || key.Length < 1 )
			{
				return -1;			
			}

			string internKey = null;

			if ( useStringInternment )
				internKey = string.Intern(key.ToLower(CultureInfo.CurrentCulture));

			for ( int i = 0; i < this.List.Count; i++ )
			{
				IKeyedSubObject obj = (IKeyedSubObject)this.GetItem(i);

				// If we've asked to use string internment and we've stored a
				// value in the object, use the reference comparison.
				if ( useStringInternment && obj is IKeyedSubObjectEx )
				{
					if ( object.ReferenceEquals(internKey, ((IKeyedSubObjectEx)obj).KeyLowercaseInterned ) )
						return i;
				}
				else
				{
					// Items that don't implement IKeyedSubObjectEx, or calls with interning off,
					// fall back to a case-insensitive current-culture compare.
					if ( 0 == string.Compare( obj.Key, key, true, CultureInfo.CurrentCulture ) )
					{
						return i;
					}
				}
			}

			return -1;
		}
		#endregion // internal IndexOf(string, useStringInterment)
		
		#region IndexOf(key)
		/// <summary>
		/// Retrieves the index position of the specified object reference.
		/// </summary>
		/// <param name="key">Reference of object to find</param>
		/// <returns>Index position in collection</returns>
		public virtual int IndexOf( string key )
		{
			// Public lookups intern by default, because InternStrings returns true.
			return this.IndexOf(key, this.InternStrings);
		}
		#endregion // IndexOf(key)

		#endregion // IndexOf

        #region GetItem
        /// <summary>
		/// Returns item with the specified key
		/// </summary>
		/// <param name="key"></param>
		/// <returns></returns>
		protected virtual IKeyedSubObject GetItem( string key )
		{
			int index = this.IndexOf( key );

			if ( index < 0 )
			{
				// A missing key throws instead of returning null. Use Exists to test first.
				throw new ArgumentException(SR.GetString("LE_ArgumentException_10"), SR.GetString("LE_ArgumentException_11"));
			}

			return (IKeyedSubObject)(this.List[index]);
		}
		#endregion // GetItem

		#region Exists
		/// <summary>
		/// Determines whether an object with the indicated key exists in the collection.
		/// </summary>
		/// <param name="key">The key to look for</param>
		public virtual bool Exists( string key )
		{
			return this.IndexOf(key) >= 0;
		}
		#endregion // Exists

		#region InternalAdd
		/// <summary>
		/// Adds an object to the collection's internal list, checking for duplicate entries and
		/// calling OnAddedToCollection.
		/// </summary>
		/// <param name="obj">Object to add to the collection.</param>
		/// <returns>Index of added object.</returns>
		protected int InternalAdd( IKeyedSubObject obj )
		{
			if ( obj == null )
			{
				throw new ArgumentNullException(SR.GetString("LE_ArgumentNullException_15"));
			}

			// The key is validated before Add, so a rejected key leaves the list unchanged.
			// OnAddedToCollection runs only after the item is in the list.
			this.ValidateKey(obj.Key);

			int newIndex = this.List.Add( obj );
			obj.OnAddedToCollection( this );

			return newIndex;
		}
		#endregion // InternalAdd

		#region InternalInsert

		/// <summary>
		/// Inserts an object into the collection's internal list, calling OnInsertedIntoCollection.
		/// </summary>
		/// <param name="index">Position to place the object</param>
		/// <param name="value">Object to insert in the collection.</param>
		/// <returns></returns>
		protected void InternalInsert(int index, IKeyedSubObject value)
		{
			// Same ordering as InternalAdd: validate, insert, then notify.
			this.ValidateKey(value.Key);

			this.List.Insert( index, value );
			value.OnAddedToCollection(this);
		}
		#endregion // InternalInsert

		#region InternalClear
		/// <summary>
		/// Clears the collection's internal list, calling OnRemovedFromCollection for each of the recently removed objects.
		/// </summary>
		protected void InternalClear()
		{
			// Every item is notified while it is still in the list. The list is cleared only after
			// the loop.
			for ( int i = 0; i < this.Count; i++ )
			{
				((IKeyedSubObject)this.GetItem(i)).OnRemovedFromCollection(this);
			}

			this.List.Clear();
		}
		#endregion // InternalClear		

		#region InternalRemove
		/// <summary>
		/// Removes an object from the collection's internal list, calling OnRemovedFromCollection.
		/// </summary>
		/// <param name="value">Object to remove.</param>
		protected void InternalRemove(IKeyedSubObject value)
		{
			// The hook runs before removal and runs whether or not value is in the list.
			value.OnRemovedFromCollection(this);
			this.List.Remove( value );
		}
		
		/// <summary>
		/// Removes an object from the collection's internal list, calling OnRemovedFromCollection.
		/// </summary>
		/// <param name="index">Index of object to remove.</param>
		protected void InternalRemoveAt( int index )
		{			
			((IKeyedSubObject)this.GetItem(index)).OnRemovedFromCollection(this);
			this.List.RemoveAt(index);
		}
		#endregion // InternalRemove

		#region InternStrings
		/// <summary>
		/// If true, StringIntern is called on the Key in IndexOf(string). Strings must be
		/// lowercase.
		/// </summary>
		protected virtual bool InternStrings
		{
			// When this returns true, items implementing IKeyedSubObjectEx must keep
			// KeyLowercaseInterned equal to the interned lowercase key, or lookups by key miss
			// them.
			get { return true; }
		}
		#endregion // InternStrings

		#region PreventSerialization
		/// <summary>
		/// Indicates whether serialization is supported.
		/// </summary>
		[EditorBrowsable(EditorBrowsableState.Never)]
		protected virtual bool PreventSerialization
		{
			get { return false; }
		}
		#endregion //PreventSerialization
		#endregion // KeyedSubObjectBase specific


	}
}
