namespace BelnoRo.Backups.FileCopier
{
	[global::System.CodeDom.Compiler.GeneratedCodeAttribute("System.Resources.Tools.StronglyTypedResourceBuilder", "15.0.0.0")]
	[global::System.Diagnostics.DebuggerNonUserCodeAttribute()]
	public class Resource {
		
		private static global::System.Resources.ResourceManager resourceMan;
		
		private static global::System.Globalization.CultureInfo resourceCulture;
		
		[global::System.Diagnostics.CodeAnalysis.SuppressMessageAttribute("Microsoft.Performance", "CA1811:AvoidUncalledPrivateCode")]
		internal Resource() {
		}
		
		[global::System.ComponentModel.EditorBrowsableAttribute(global::System.ComponentModel.EditorBrowsableState.Advanced)]
		public static global::System.Resources.ResourceManager ResourceManager {
			get {
				if (object.ReferenceEquals(resourceMan, null)) {
					global::System.Resources.ResourceManager temp = new global::System.Resources.ResourceManager("BelnoRo.Backups.FileCopier.Resource", typeof(Resource).Assembly);
					resourceMan = temp;
				}
				return resourceMan;
			}
		}
		
		[global::System.ComponentModel.EditorBrowsableAttribute(global::System.ComponentModel.EditorBrowsableState.Advanced)]
		public static global::System.Globalization.CultureInfo Culture {
			get {
				return resourceCulture;
			}
			set {
				resourceCulture = value;
			}
		}
		
		public static string catActive {
			get {
				return ResourceManager.GetString("catActive", resourceCulture);
			}
		}
		
		public static string catCleanup {
			get {
				return ResourceManager.GetString("catCleanup", resourceCulture);
			}
		}

		public static string catDestination1 {
			get {
				return ResourceManager.GetString("catDestination1", resourceCulture);
			}
		}
		public static string catDestination2 {
			get {
				return ResourceManager.GetString("catDestination2", resourceCulture);
			}
		}
		public static string catDestination3 {
			get {
				return ResourceManager.GetString("catDestination3", resourceCulture);
			}
		}
		public static string catDestination4 {
			get {
				return ResourceManager.GetString("catDestination4", resourceCulture);
			}
		}
		public static string catDestination5 {
			get {
				return ResourceManager.GetString("catDestination5", resourceCulture);
			}
		}
		public static string descActive {
			get {
				return ResourceManager.GetString("descActive", resourceCulture);
			}
		}
		
		public static string descCleanupAfterDays {
			get {
				return ResourceManager.GetString("descCleanupAfterDays", resourceCulture);
			}
		}
		
		public static string descCleanupAfterDaysEnable {
			get {
				return ResourceManager.GetString("descCleanupAfterDaysEnable", resourceCulture);
			}
		}
		
		public static string descDestination {
			get {
				return ResourceManager.GetString("descDestination", resourceCulture);
			}
		}
		public static string descEnable {
			get {
				return ResourceManager.GetString("descEnable", resourceCulture);
			}
		}
		public static string descInterval {
			get {
				return ResourceManager.GetString("descInterval", resourceCulture);
			}
		}
		
		public static string nameActive {
			get {
				return ResourceManager.GetString("nameActive", resourceCulture);
			}
		}
		
		public static string nameCleanupAfterDays {
			get {
				return ResourceManager.GetString("nameCleanupAfterDays", resourceCulture);
			}
		}
		
		public static string nameCleanupAfterDaysEnable {
			get {
				return ResourceManager.GetString("nameCleanupAfterDaysEnable", resourceCulture);
			}
		}
		
		public static string nameDestination {
			get {
				return ResourceManager.GetString("nameDestination", resourceCulture);
			}
		}
		public static string nameEnable {
			get {
				return ResourceManager.GetString("nameEnable", resourceCulture);
			}
		}
		public static string nameInterval {
			get {
				return ResourceManager.GetString("nameInterval", resourceCulture);
			}
		}
		
		public static string nodeName {
			get {
				return ResourceManager.GetString("nodeName", resourceCulture);
			}
		}
	}
}
