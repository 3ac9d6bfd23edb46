using System;
using System.Collections.Generic;
using System.Globalization;
using System.Reflection;

namespace BrineTia.BuyOut.Core.Models {
	/// <summary>
	/// Base of every entity the controllers read and write. Columns map to properties of the same
	/// name, and every table carries the audit columns and the RowVersion kept here.
	/// </summary>
	public class ModelBase {

		// Property lookup by column name, built once per model type.
		private static readonly Dictionary<Type, Dictionary<string, PropertyInfo>> mProperties = new Dictionary<Type, Dictionary<string, PropertyInfo>>();

		public event EventHandler Created;
		public event EventHandler Updated;
		public event EventHandler Deleted;

		/// <summary>
		/// True until the model has been read from or written to the database.
		/// </summary>
		public virtual bool IsNew { get; set; } = true;

		public string CreatedBy { get; set; } = "";
		public DateTime CreatedDateTime { get; set; }
		public string LastModifiedBy { get; set; } = "";
		public DateTime LastModifiedDateTime { get; set; }

		/// <summary>
		/// The version the row had when this model was read; null for a model never stored.
		/// </summary>
		public string RowVersion { get; set; } = null;

		/// <summary>
		/// The key, taken from the property named after the type plus "Id" (0 when there is none).
		/// </summary>
		public virtual long ID {
			get {
				PropertyInfo prop = zzFindProperty(GetType().Name + "Id");
				object val = prop == null ? null : prop.GetValue(this, null);
				return val == null ? 0 : Convert.ToInt64(val);
			}
		}

		/// <summary>
		/// Names the entity to the user, e.g. in a delete prompt.
		/// </summary>
		public virtual string EntityCaption {
			get {
				string text = ToString();
				if (text == GetType().ToString()) return GetType().Name;
				return GetType().Name + " " + BrineTia.Common.Str.Quote(text, '"');
			}
		}

		/// <summary>
		/// Returns the value of the property for a column. A [NullIfLongZero] property holding 0
		/// gives null, so it is stored as NULL.
		/// </summary>
		public object GetProperty(string name) {
			PropertyInfo prop = zzFindProperty(name);
			if (prop == null)
				throw new ArgumentException("Property " + name + " not found in " + GetType().Name + ".", "name");
			object val = prop.GetValue(this, null);
			if (val is long && (long)val == 0 && prop.IsDefined(typeof(NullIfLongZero), true))
				return null;
			return val;
		}

		/// <summary>
		/// Sets the property for a column from a database value. Columns without a writable property
		/// (view-only columns) are skipped, DBNull becomes null, and numbers are converted to the
		/// property type, enums included.
		/// </summary>
		public void SetProperty(string name, object value) {
			PropertyInfo prop = zzFindProperty(name);
			if (prop == null || prop.GetSetMethod() == null) return;

			if (value == DBNull.Value) value = null;
			Type type = Nullable.GetUnderlyingType(prop.PropertyType) ?? prop.PropertyType;

			if (value != null && !type.IsInstanceOfType(value)) {
				if (type.IsEnum)
					value = Enum.ToObject(type, value);
				else if (type == typeof(TimeSpan) && value is DateTime)
					value = ((DateTime)value).TimeOfDay;
				else
					value = Convert.ChangeType(value, type, CultureInfo.InvariantCulture);
			}
			// A null sets a value-type property to its default.
			prop.SetValue(this, value, null);
		}

		/// <summary>
		/// Copies the model; the copy has no event subscribers.
		/// </summary>
		public ModelBase Clone() {
			ModelBase copy = (ModelBase)MemberwiseClone();
			for (Type t = GetType(); t != null; t = t.BaseType) {
				foreach (FieldInfo field in t.GetFields(BindingFlags.Instance | BindingFlags.NonPublic | BindingFlags.Public | BindingFlags.DeclaredOnly)) {
					if (typeof(Delegate).IsAssignableFrom(field.FieldType))
						field.SetValue(copy, null);
				}
			}
			return copy;
		}

		public T Clone<T>() where T : ModelBase {
			return (T)Clone();
		}

		internal void OnCreated(object sender) {
			zzRaiseEvent(sender, Created);
		}

		internal void OnUpdated(object sender) {
			zzRaiseEvent(sender, Updated);
		}

		internal void OnDeleted(object sender) {
			zzRaiseEvent(sender, Deleted);
		}

		protected void zzRaiseEvent(object sender, EventHandler handler) {
			if (handler != null)
				handler(sender, EventArgs.Empty);
		}

		private PropertyInfo zzFindProperty(string name) {
			Dictionary<string, PropertyInfo> props;
			lock (mProperties) {
				if (!mProperties.TryGetValue(GetType(), out props)) {
					props = new Dictionary<string, PropertyInfo>(StringComparer.OrdinalIgnoreCase);
					foreach (PropertyInfo p in GetType().GetProperties(BindingFlags.Instance | BindingFlags.Public)) {
						// The most derived declaration wins over one it hides.
						if (p.GetIndexParameters().Length == 0 && (!props.ContainsKey(p.Name) || p.DeclaringType.IsSubclassOf(props[p.Name].DeclaringType)))
							props[p.Name] = p;
					}
					mProperties.Add(GetType(), props);
				}
			}
			PropertyInfo prop;
			return props.TryGetValue(name, out prop) ? prop : null;
		}
	}
}
