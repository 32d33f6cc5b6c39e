using System;
using System.Collections.Generic;
using System.Drawing;
using System.Linq;
using System.Reflection;
using System.Windows.Forms;

namespace TresGrep.src.ctl {
	/// <summary>
	/// Base of the fixed menus. Subclasses only declare their items as fields (ToolStripMenuItemEx
	/// with AutoGenerateOption and HintItem, plain ToolStripSeparator); the constructor creates
	/// them, so they can be used right after base().
	/// </summary>
	public abstract class FixedMenuBase {
		/// <summary>
		/// The items in declaration order, separators included and NotAdd items left out.
		/// </summary>
		internal ToolStripItem[] Items { get; private set; }

		private readonly List<KeyValuePair<ToolStripItem, FieldInfo>> fields = new List<KeyValuePair<ToolStripItem, FieldInfo>>();

		/// <summary>
		/// Creates every ToolStripItem field in declaration order and applies its AutoGenerateOption.
		/// Fields of other types are left alone.
		/// </summary>
		protected FixedMenuBase() {
			var items = new List<ToolStripItem>();
			var declared = GetType().GetFields(BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic)
				.Where(f => typeof(ToolStripItem).IsAssignableFrom(f.FieldType))
				.OrderBy(f => f.MetadataToken);
			foreach (var field in declared) {
				var item = (ToolStripItem)Activator.CreateInstance(field.FieldType);
				item.Name = field.Name;
				item.Text = field.Name;
				var option = (AutoGenerateOptionAttribute)Attribute.GetCustomAttribute(field, typeof(AutoGenerateOptionAttribute));
				if (option != null) {
					item.Text = new string('　', option.Indent) + (option.Text ?? field.Name)
						+ (string.IsNullOrEmpty(option.AccessKey) ? "" : "[&" + option.AccessKey + "]");
					if (option.ImageResourceName != null) {
						item.Image = (Image)Properties.Resources.ResourceManager.GetObject(option.ImageResourceName, Properties.Resources.Culture);
					}
					if (item is ToolStripMenuItem) {
						(item as ToolStripMenuItem).CheckOnClick = option.CheckOnClick;
					}
					item.Tag = option.Tag;
				}
				field.SetValue(this, item);
				fields.Add(new KeyValuePair<ToolStripItem, FieldInfo>(item, field));
				if (option == null || !option.NotAdd) {
					items.Add(item);
				}
			}
			Items = items.ToArray();
		}

		/// <summary>
		/// One hint per item with a HintItem attribute, NotAdd items included, in declaration order.
		/// The title is the prefix followed by the item's text without its access key.
		/// </summary>
		internal IEnumerable<ToolHint> ToolHint(string prefix) {
			foreach (var pair in fields) {
				var hint = (HintItemAttribute)Attribute.GetCustomAttribute(pair.Value, typeof(HintItemAttribute));
				if (hint != null) {
					var option = (AutoGenerateOptionAttribute)Attribute.GetCustomAttribute(pair.Value, typeof(AutoGenerateOptionAttribute));
					var name = option != null && option.Text != null ? option.Text : pair.Value.Name;
					yield return new ToolHint(pair.Key, prefix + name, hint.Description) { Remarks = hint.Remarks };
				}
			}
		}

		/// <summary>
		/// The description shown as the item's hint; Remarks is shown when Ctrl is held.
		/// </summary>
		[AttributeUsage(AttributeTargets.Field)]
		internal class HintItemAttribute : Attribute {
			public string Description { get; set; }
			public string Remarks { get; set; }
		}

		/// <summary>
		/// How the item is created. Text defaults to the field name; AccessKey is appended as
		/// "[&amp;K]"; Indent puts that many full-width spaces before the text; ImageResourceName
		/// names an image in Properties.Resources; Tag is copied as given; NotAdd leaves the item out
		/// of Items, for items added to a drop-down elsewhere.
		/// </summary>
		[AttributeUsage(AttributeTargets.Field)]
		internal class AutoGenerateOptionAttribute : Attribute {
			public string Text { get; set; }
			public string AccessKey { get; set; }
			public int Indent { get; set; }
			public string ImageResourceName { get; set; }
			public bool CheckOnClick { get; set; }
			public object Tag { get; set; }
			public bool NotAdd { get; set; }
		}
	}
}
