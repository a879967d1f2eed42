using System;
using System.Windows.Forms;
using System.ComponentModel;
using System.Drawing.Design;
using System.ComponentModel.Design;
using System.ComponentModel.Design.Serialization;
using System.Windows.Forms.Design;

namespace Infragistics.Shared
{
	/// <summary>
	/// Custom UITypeEditor for Flags enum types. 
	/// </summary>
	public class FlagsEnumUITypeEditor: UITypeEditor
	{
		/// <summary>
		/// Kept on the instance, so it is reassigned on every EditValue call.
		/// </summary>
		IWindowsFormsEditorService edSvc = null;
		/// <summary>
		/// Set by CreateListBox before any item is checked; UpdateCheckBoxes and
		/// UpdateCheckItemState read it.
		/// </summary>
		private bool isFlaggedEnum = true;
		
		/// <summary>
		/// Returns the edit style. Always returns DropDown.
		/// </summary>
		public override System.Drawing.Design.UITypeEditorEditStyle GetEditStyle(System.ComponentModel.ITypeDescriptorContext context)
		{
			return UITypeEditorEditStyle.DropDown;
		}
		
		/// <summary>
		/// Opens a drop down list in which the enum values can be checked.
		/// </summary>
		public override object EditValue(System.ComponentModel.ITypeDescriptorContext context, System.IServiceProvider provider, object value)
		{
			// If the context, its instance or the provider is missing, the value comes back
			// unchanged.
			if (null != context && null != context.Instance && null != provider)
			{
				edSvc = (IWindowsFormsEditorService)provider.GetService(typeof(IWindowsFormsEditorService));
				
				if ( null != edSvc )
				{
					CheckedListBox list = this.CreateListBox(value, context);
					
					// Null when the type is not an enum or is backed by ulong; the value then
					// comes back unchanged.
					if ( null == list )
						return value;

					// don't make the list box any higher than it needs to be
					if (list.PreferredHeight < list.Height)
						list.Height = list.PreferredHeight;

					// Blocks until the drop down closes, so the checked items read next are the
					// user's final choice.
					edSvc.DropDownControl(list);
					
					long val = this.GetBitValue(list, true);

					// The handler is unhooked before the list is disposed.
					this.DisposeListBox(list);

					Type enumType = this.GetEnumType(value, context);

					// A null value with nothing checked returns null rather than a zero enum
					// value.
					if ((null == value) && val != 0)
						return Enum.ToObject(enumType, val);

					// The original object is returned unless the checked bits differ from it.
					if (value != null && !Convert.ToInt64(value).Equals(val))
						return Enum.ToObject(enumType, val);
				}
			}
				
			return value;
		} // EditValue(...)

		#region Private Methods

		#region DisposeListBox

		private void DisposeListBox( CheckedListBox list )
		{
			if (null == list)
				return;

			list.ItemCheck -= new ItemCheckEventHandler(this.OnItemChecked);
			list.Dispose();
		}
		#endregion //DisposeListBox

		#region GetEnumType

		private Type GetEnumType( object value, ITypeDescriptorContext context )
		{
			// The property type wins over the value's type, so a null value still resolves when a
			// property descriptor is present.
			Type componentType = (null != context && null != context.PropertyDescriptor) ? context.PropertyDescriptor.PropertyType : null;

			if (null == componentType && null == value )
				return null;

			Type enumType = componentType != null ? componentType : value.GetType();

			if (null == enumType || !enumType.IsEnum)
				return null;

			return enumType;
		}
		#endregion //GetEnumType

		#region CreateListBox

		private CheckedListBox CreateListBox( object value, ITypeDescriptorContext context )
		{
			Type enumType = this.GetEnumType( value, context );

			if ( null == enumType )
				return null;
			
			// ulong values can't be converted to long.
			// 
			if ( typeof( ulong ) == Enum.GetUnderlyingType( enumType ) )
				return null;

			long enumValue = null != value ? Convert.ToInt64( value ) : 0;

			this.isFlaggedEnum = FlagsEnumUITypeEditor.IsFlaggedEnum( enumType );
			
			CheckedListBox list = new CheckedListBox();

			// One entry per declared member, including a zero member and combined members.
			foreach( object enumItem in Enum.GetValues(enumType ))
				list.Items.Add( new EnumValue(enumItem));

			// Initial check states are set before ItemCheck is hooked, so OnItemChecked doesn't
			// run during setup.
			this.UpdateCheckItemState( list, enumValue );

			list.CheckOnClick = true;
			// Upper bound; EditValue shrinks the list to PreferredHeight when that is smaller.
			list.Height = 160;
			list.ItemCheck += new ItemCheckEventHandler(this.OnItemChecked);

			return list;
		}
		#endregion //CreateListBox

		#region IsFlaggedEnum
		
		private static bool IsFlaggedEnum( Type enumType )
		{
			object[] attrs = enumType.GetCustomAttributes( typeof( FlagsAttribute ), true );

			if ( null == attrs || 0 == attrs.Length )
				return false;

			FlagsAttribute flagsAttr = attrs[0] as FlagsAttribute;

			if ( null == flagsAttr )
				return false;

			return true;
		}
		#endregion //IsFlaggedEnum

		#region OnItemChecked
		
		private void OnItemChecked( object sender, ItemCheckEventArgs e )
		{
			CheckedListBox list = sender as CheckedListBox;
			// Unhooked so that the SetItemChecked calls in UpdateCheckBoxes don't re-enter this
			// handler; it is hooked again at the end.
			list.ItemCheck -= new ItemCheckEventHandler(OnItemChecked);

			// get the enum value associated with the item thats being checked
			EnumValue enumValue = list.Items[e.Index] as EnumValue;

			// convert it to a bit value
			long bitValue = Convert.ToInt64(enumValue.Value);

			// update any other check boxes based on us checks the checkbox
			this.UpdateCheckBoxes(enumValue.Value.GetType(), list, bitValue, e.NewValue == CheckState.Checked);

			// now adjust the check state on the selected item based on flags settings.
			e.NewValue = ((bitValue & this.GetBitValue(list, true)) == bitValue) ? CheckState.Checked : CheckState.Unchecked;
			
			list.ItemCheck += new ItemCheckEventHandler(OnItemChecked);
		}

		#endregion //OnItemChecked

		#region UpdateCheckBoxes

		/// <summary>
		/// Enables/disables the specified items within the list
		/// </summary>
		/// <param name="enumType"></param>
		/// <param name="list"></param>
		/// <param name="bitsToCheck"></param>
		/// <param name="add"></param>
		protected virtual void UpdateCheckBoxes( Type enumType, CheckedListBox list, long bitsToCheck, bool add )
		{
			// loop thru all the items in our list and update the check state
			for (int i = 0; i < list.Items.Count; i++)
			{
				// get the enum value associated with the item in the list
				EnumValue enumValue = list.Items[i] as EnumValue;

				// convert it to a bit value
				long itemBitValue = Convert.ToInt64(enumValue.Value);

				// if the bit being checked are zero then this is a special case
				if ( bitsToCheck == 0 )
				{
					// set the item checked state to true if the new state is true
					// and the item bit value is also 0
					list.SetItemChecked(i, add && itemBitValue == 0 );
				}  
				else
				{
					// Check whether the enum type is a flags enum and let the
					// appropriate logic proceed.
					// 
					if ( ! this.isFlaggedEnum )
						list.SetItemChecked( i, itemBitValue == bitsToCheck );
					else
					// if the item bits are both non zero and the item bit value is
					// a subset of the toggled bit value then set the checked state
					// based on the toggled state
					if (itemBitValue != 0 && (itemBitValue & bitsToCheck) == itemBitValue)
					{
						list.SetItemChecked(i, add);
					}
					else if ( !add && (itemBitValue & bitsToCheck) != 0 )	// uncheck the selected item if the new state is false.
					{
						// With A=1, B=2 and AB=3, unchecking A also unchecks AB because it shares
						// bit 1, which leaves only B (value 2).
						list.SetItemChecked(i, false);
					}
				}
			}
			
			// A final pass recomputes every item from the OR of the checked items, so combined
			// members match the result.
			this.UpdateCheckItemState( list, this.GetBitValue(list, true) );
		}

		#endregion //UpdateCheckBoxes

		#region GetBitValue

		private long GetBitValue(CheckedListBox list, bool checkedOnly)
		{
			long val = 0;

			System.Collections.IList items = !checkedOnly ? (System.Collections.IList)list.Items : (System.Collections.IList)list.CheckedItems;
			
			for (int i = 0; i < items.Count; i++)
			{
				EnumValue ev = items[i] as EnumValue;
				// Zero-valued members add no bits.
				val |= Convert.ToInt64(ev.Value);
			}

			return val;
		} //GetBitValue

		#endregion // GetBitValue

		#region UpdateCheckItemState

		private void UpdateCheckItemState( CheckedListBox list, long bitValue )
		{
			for (int i = 0; i < list.Items.Count; i++)
			{
				EnumValue enumValue = list.Items[i] as EnumValue;
				
				long itemBitValue = Convert.ToInt64(enumValue.Value);
				// The zero member is checked only when the whole value is zero.
				if (itemBitValue == 0)
					list.SetItemChecked(i, bitValue == 0);
				else
				{
					// Check whether the enum type is a flags enum and let the
					// appropriate logic proceed.
					// 
					if ( ! this.isFlaggedEnum )
						list.SetItemChecked( i, bitValue == itemBitValue );
					else
						list.SetItemChecked(i, bitValue != 0 && (itemBitValue & bitValue) == itemBitValue);
				}
			}
		}

		#endregion //UpdateCheckItemState

		#endregion //Private Methods

		#region EnumValue
		// this class is used for usability purposes only. We want to show both the numerical value and chosen
		// option. Since the actual value is what we want to return thats stored in a member var and we store
		// the enum string repersentation in the items.
		private class EnumValue
		{
			private object value;

			internal EnumValue( object value )
			{
				this.value = value;
			} //ctor

			public object Value { get{ return this.value; } }

			public override string ToString()
			{
				// Uses the enum's own ToString, so a combined member shows its name and not its
				// number.
				return this.value.ToString();
			} //ToString
		} //EnumValue

		#endregion //EnumValue
	}
}
