using System;
using System.Collections;
using System.Runtime.Serialization;
using System.Reflection;



namespace Infragistics.Shared.Serialization
{
	/// <summary>
	/// A serialization class to assist with serializing objects of unknown types using a string and object pairing.
	/// </summary>
	/// <seealso cref="ObjectWrapper"/>
	[Serializable]
	public class ObjectStreamer : ISerializable
	{
		private IDictionary dictionary;
		private int initialCapacity;
		private string assemblyName;

		/// <summary>
		/// Serialization
		/// </summary>
		public ObjectStreamer(): this(10)
		{ }

		/// <summary>
		/// Initialized a new instance of the ObjectStreamer class.
		/// </summary>
		/// <param name="initialCapacity">The initial capacity of the backing Hashtable.</param>
		public ObjectStreamer(int initialCapacity): this(null, initialCapacity)
		{ }

		/// <summary>
		/// Initialized a new instance of the ObjectStreamer class.
		/// </summary>
		/// <param name="assemblyName">The name of the assembly to which the enclosed data types belong.</param>
		public ObjectStreamer(string assemblyName): this(assemblyName, 10)
		{ }

		/// <summary>
		/// Initialized a new instance of the ObjectStreamer class.
		/// </summary>
		/// <param name="assemblyName">The name of the assembly to which the enclosed data types belong.</param>
		/// <param name="initialCapacity">The initial capacity of the backing Hashtable.</param>
		public ObjectStreamer(string assemblyName, int initialCapacity)
		{
			this.initialCapacity = initialCapacity;
			this.assemblyName = assemblyName;
		}

		/// <summary>
		/// Serialization constructor
		/// </summary>
		/// <param name="info"></param>
		/// <param name="context"></param>
		/// <exception cref="System.Runtime.Serialization.SerializationException"></exception>
		protected ObjectStreamer(SerializationInfo info, StreamingContext context)
		{
			// Starts from the formatter's assembly name. A custom entry below overrides it when
			// present.
			this.assemblyName = info.AssemblyName;

			foreach(SerializationEntry entry in info)
			{
				#region HandleCustomEntries.
				bool handled = false;

				// The assembly-name entry is consumed here and never reaches Dictionary. Every
				// other entry is stored as a SerializationEntry.
				switch (entry.Name)
				{
					case "ObjectStreamerAssemblyName":
						{						
							this.assemblyName = (string)
								Utils.DeserializeProperty( entry, typeof(string), assemblyName );
							handled = true;
							break;
						}
				}

				if (handled)
					continue;
				#endregion
				
				this.Dictionary.Add(entry.Name, entry);
			}
		}
		
		/// <summary>
		/// Returns the <see cref="IDictionary"/> that stores the object data.
		/// </summary>
		public IDictionary Dictionary
		{
			get
			{
				// The table is created lazily. On the deserialization path initialCapacity was
				// never set and is 0, so the table starts at its minimum size.
				if (this.dictionary == null)
					this.dictionary = new Hashtable(initialCapacity);

				return this.dictionary;
			}
		}

		/// <summary>
		/// Returns the assembly to which the enclosed types belong.
		/// </summary>
		public string AssemblyName
		{
			get { return this.assemblyName; }
		}

		/// <summary>
		/// Returns the value for a given key.
		/// </summary>
		/// <param name="key">Key to search for.</param>
		/// <returns></returns>
		public object GetValue(object key)
		{
			object value = this.Dictionary[key];

			// Deserialized entries are held as SerializationEntry, so the stored value is
			// unwrapped before it is returned.
			if (value is SerializationEntry)
				return ((SerializationEntry)value).Value;
			
			return value;
		}
		
		#region ISerializable Members
		void ISerializable.GetObjectData(SerializationInfo info, StreamingContext context)
		{
			// The assembly name is written twice: into info.AssemblyName for the formatter, and as
			// an entry so the deserialization constructor can restore it.
			if (this.assemblyName      != null &&
				this.assemblyName.Length>0)
			{
				info.AssemblyName = this.assemblyName;
				Utils.SerializeProperty(info, "ObjectStreamerAssemblyName", this.assemblyName);
			}

            foreach (System.Collections.DictionaryEntry entry in this.Dictionary)
			{
                // A null key is written under an empty name. The value is still looked up with the
                // original key.
                string name = entry.Key != null ? entry.Key.ToString() : String.Empty;
                Utils.SerializeProperty(info,
					name,
					this.GetValue(entry.Key));
			}
		}
		#endregion
	}
}
