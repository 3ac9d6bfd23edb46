using System.Xml;

namespace BrineTia.BuyOut.Core.Models {
	/// <summary>
	/// One column named in an item view's group, sort or display list. It is kept in XML as an
	/// element named after the member type, with the table and column as attributes.
	/// </summary>
	public abstract class ItemViewMember {
		public string TableName { get; set; } = "";
		public string ColumnName { get; set; } = "";
		/// <summary>
		/// Position in its list, starting at 0.
		/// </summary>
		public int Sequence { get; set; } = 0;

		/// <summary>
		/// "Table.Column", which identifies the member within its list.
		/// </summary>
		public string Key {
			get {
				return TableName + "." + ColumnName;
			}
		}

		public virtual void FromXML(XmlElement node) {
			TableName = node.GetAttribute("TableName");
			ColumnName = node.GetAttribute("ColumnName");
		}

		public virtual void ToXML(XmlElement parent) {
			XmlElement node = parent.OwnerDocument.CreateElement(GetType().Name);
			node.SetAttribute("TableName", TableName);
			node.SetAttribute("ColumnName", ColumnName);
			parent.AppendChild(node);
		}
	}

	/// <summary>
	/// A column the item grid groups by.
	/// </summary>
	public class ItemViewGroup : ItemViewMember {
	}

	/// <summary>
	/// A column the item grid sorts by.
	/// </summary>
	public class ItemViewSort : ItemViewMember {
	}

	/// <summary>
	/// A column the item grid shows.
	/// </summary>
	public class ItemViewColumn : ItemViewMember {
	}
}
