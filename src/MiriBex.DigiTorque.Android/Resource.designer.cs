#pragma warning disable 1591

namespace MiriBex.DigiTorque.Android {
	
	
	/// <summary>
	///  Auto generated resource class
	/// </summary>
	[global::System.CodeDom.Compiler.GeneratedCodeAttribute("Xamarin.Android.Build.Tasks", "1.0.0.0")]
	public partial class Resource {
		
		public partial class Layout {
			
			// aapt resource value: 0x7f030000
			public const int Tabbar = 2130903040;
			
			// aapt resource value: 0x7f030001
			public const int Toolbar = 2130903041;
			
			static Layout() {
				global::Android.Runtime.ResourceIdManager.UpdateIdValues();
			}
			
			private Layout() {
			}
		}
		
		public partial class Raw {
			
			// aapt resource value: 0x7f040000
			public const int Confirm = 2130968576;
			
			// aapt resource value: 0x7f040001
			public const int Error = 2130968577;
			
			static Raw() {
				global::Android.Runtime.ResourceIdManager.UpdateIdValues();
			}
			
			private Raw() {
			}
		}
		
		public partial class Style {
			
			// aapt resource value: 0x7f050000
			public const int MainTheme = 2131034112;
			
			static Style() {
				global::Android.Runtime.ResourceIdManager.UpdateIdValues();
			}
			
			private Style() {
			}
		}
		
		public partial class Xml {
			// aapt resource value: 0x7f070000
			public const int file_paths = 2131165184;
			
			static Xml() {
				global::Android.Runtime.ResourceIdManager.UpdateIdValues();
			}
			
			private Xml() {
			}
		}
	}
}
#pragma warning restore 1591
