namespace TresGrep.Properties {    
	[global::System.CodeDom.Compiler.GeneratedCodeAttribute("System.Resources.Tools.StronglyTypedResourceBuilder", "16.0.0.0")]
	[global::System.Diagnostics.DebuggerNonUserCodeAttribute()]
	internal class Resources {
        
		private static global::System.Resources.ResourceManager resourceMan;
        
		private static global::System.Globalization.CultureInfo resourceCulture;
        
		internal Resources() {}

		[global::System.ComponentModel.EditorBrowsableAttribute(global::System.ComponentModel.EditorBrowsableState.Advanced)]
		internal static global::System.Resources.ResourceManager ResourceManager {
			get {
				if (object.ReferenceEquals(resourceMan, null)) {
					global::System.Resources.ResourceManager temp = new global::System.Resources.ResourceManager("TresGrep.Properties.Resources", typeof(Resources).Assembly);
					resourceMan = temp;
				}
				return resourceMan;
			}
		}

		[global::System.ComponentModel.EditorBrowsableAttribute(global::System.ComponentModel.EditorBrowsableState.Advanced)]
		internal static global::System.Globalization.CultureInfo Culture {
			get {
				return resourceCulture;
			}
			set {
				resourceCulture = value;
			}
		}
		
		internal static System.Drawing.Bitmap Archive {
			get {
				object obj = ResourceManager.GetObject("Archive", resourceCulture);
				return ((global::System.Drawing.Bitmap)(obj));
			}
		}
		
		internal static System.Drawing.Bitmap Clipboard {
			get {
				object obj = ResourceManager.GetObject("Clipboard", resourceCulture);
				return ((global::System.Drawing.Bitmap)(obj));
			}
		}

		internal static System.Drawing.Bitmap File {
			get {
				object obj = ResourceManager.GetObject("File", resourceCulture);
				return ((global::System.Drawing.Bitmap)(obj));
			}
		}

		internal static System.Drawing.Bitmap Files {
			get {
				object obj = ResourceManager.GetObject("Files", resourceCulture);
				return ((global::System.Drawing.Bitmap)(obj));
			}
		}
		
		internal static System.Drawing.Bitmap Folder {
			get {
				object obj = ResourceManager.GetObject("Folder", resourceCulture);
				return ((global::System.Drawing.Bitmap)(obj));
			}
		}
		
		internal static System.Drawing.Icon FormIcon {
			get {
				object obj = ResourceManager.GetObject("FormIcon", resourceCulture);
				return ((global::System.Drawing.Icon)(obj));
			}
		}
		
		internal static System.Drawing.Bitmap Grep {
			get {
				object obj = ResourceManager.GetObject("Grep", resourceCulture);
				return ((global::System.Drawing.Bitmap)(obj));
			}
		}

		internal static System.Drawing.Bitmap Help {
			get {
				object obj = ResourceManager.GetObject("Help", resourceCulture);
				return ((global::System.Drawing.Bitmap)(obj));
			}
		}
		
		internal static System.Drawing.Bitmap Multi {
			get {
				object obj = ResourceManager.GetObject("Multi", resourceCulture);
				return ((global::System.Drawing.Bitmap)(obj));
			}
		}

		internal static System.Drawing.Bitmap Open {
			get {
				object obj = ResourceManager.GetObject("Open", resourceCulture);
				return ((global::System.Drawing.Bitmap)(obj));
			}
		}

		internal static System.Drawing.Bitmap Print {
			get {
				object obj = ResourceManager.GetObject("Print", resourceCulture);
				return ((global::System.Drawing.Bitmap)(obj));
			}
		}

		internal static string Regex {
			get {
				return ResourceManager.GetString("Regex", resourceCulture);
			}
		}

		internal static System.Drawing.Bitmap Save {
			get {
				object obj = ResourceManager.GetObject("Save", resourceCulture);
				return ((global::System.Drawing.Bitmap)(obj));
			}
		}
		
		internal static string TresGrep_Readme {
			get {
				return ResourceManager.GetString("TresGrep_Readme", resourceCulture);
			}
		}
		
		internal static string TresGrep_一覧表示列 {
			get {
				return ResourceManager.GetString("TresGrep_一覧表示列", resourceCulture);
			}
		}
	}
}
