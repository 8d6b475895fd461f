/*
 * Exposes images and strings embedded in the assembly as static properties, each looking up its
 * item by key through one shared ResourceManager that is created on first use. Culture, when set,
 * is passed to every lookup; while it is null, the ResourceManager picks the current thread's UI
 * culture. Bitmap properties cast the object from GetObject, and string properties call GetString.
 * The class keeps no values of its own apart from the manager and the culture.
 */
namespace EvlaRia {
    /// <summary>
    ///   A strongly-typed resource class, for looking up images and strings.
    /// </summary>
    [global::System.CodeDom.Compiler.GeneratedCodeAttribute("System.Resources.Tools.StronglyTypedResourceBuilder", "4.0.0.0")]
    [global::System.Diagnostics.DebuggerNonUserCodeAttribute()]
    [global::System.Runtime.CompilerServices.CompilerGeneratedAttribute()]
    internal sealed class Resources {
        /// <summary>
        /// Null until the ResourceManager property is first read, then reused by every later lookup
        /// in the process.
        /// </summary>
        private static global::System.Resources.ResourceManager resourceMan;
        
        /// <summary>
        /// Stays null unless Culture is assigned, and null makes each lookup fall back to the
        /// calling thread's CurrentUICulture.
        /// </summary>
        private static global::System.Globalization.CultureInfo resourceCulture;
        
        [global::System.Diagnostics.CodeAnalysis.SuppressMessageAttribute("Microsoft.Performance", "CA1811:AvoidUncalledPrivateCode")]
        internal Resources() {
        }
        
        /// <summary>
        ///   Returns the cached ResourceManager instance used by this class.
        /// </summary>
        [global::System.Diagnostics.CodeAnalysis.SuppressMessageAttribute("Microsoft.Performance", "CA1811:AvoidUncalledPrivateCode")]
        internal static global::System.Resources.ResourceManager ResourceManager {
            get {
                if (object.ReferenceEquals(resourceMan, null)) {
                    // The base name "EvlaRia.Resources" must match the embedded .resources name in this
                    // assembly. Renaming the namespace or this class without regenerating the
                    // resources makes every lookup below throw MissingManifestResourceException.
                    resourceMan = new global::System.Resources.ResourceManager("EvlaRia.Resources", typeof(Resources).Assembly);
                }
                // Every later read returns this same instance, so all properties share one
                // manager.
                return resourceMan;
            }
        }
        
        /// <summary>
        ///   Overrides the current thread's CurrentUICulture property for all
        ///   resource lookups using this strongly typed resource class.
        /// </summary>
        [global::System.Diagnostics.CodeAnalysis.SuppressMessageAttribute("Microsoft.Performance", "CA1811:AvoidUncalledPrivateCode")]
        internal static global::System.Globalization.CultureInfo Culture {
            get {
                return resourceCulture;
            }
            // The field is static, so a value set here changes the culture of lookups on all
            // threads, not only the caller's.
            set {
                resourceCulture = value;
            }
        }
        
        /// <summary>
        /// Like every Bitmap property below, this casts the GetObject result, so a missing key
        /// yields null and a non-image resource under this key throws InvalidCastException.
        /// </summary>
        internal static System.Drawing.Bitmap btnBack {
            get {
                return (System.Drawing.Bitmap)ResourceManager.GetObject("btnBack", resourceCulture);
            }
        }
        
        internal static System.Drawing.Bitmap btnForward {
            get {
                return (System.Drawing.Bitmap)ResourceManager.GetObject("btnForward", resourceCulture);
            }
        }
        
        internal static System.Drawing.Bitmap btnHistory {
            get {
                return (System.Drawing.Bitmap)ResourceManager.GetObject("btnHistory", resourceCulture);
            }
        }
        
        internal static System.Drawing.Bitmap btnScrollMore {
            get {
                return (System.Drawing.Bitmap)ResourceManager.GetObject("btnScrollMore", resourceCulture);
            }
        }
        
        internal static System.Drawing.Bitmap DeleteTables {
            get {
                return (System.Drawing.Bitmap)ResourceManager.GetObject("DeleteTables", resourceCulture);
            }
        }
        
        internal static System.Drawing.Bitmap delete_Big {
            get {
                return (System.Drawing.Bitmap)ResourceManager.GetObject("delete_Big", resourceCulture);
            }
        }
        
        internal static System.Drawing.Bitmap down_Big {
            get {
                return (System.Drawing.Bitmap)ResourceManager.GetObject("down_Big", resourceCulture);
            }
        }
        
        internal static System.Drawing.Bitmap edit_sum_formula_big {
            get {
                return (System.Drawing.Bitmap)ResourceManager.GetObject("edit_sum_formula_big", resourceCulture);
            }
        }
        
        /// <summary>
        /// The property name uses an underscore because a hyphen is not allowed in a C# identifier,
        /// while the lookup key keeps "go-play".
        /// </summary>
        internal static System.Drawing.Bitmap go_play {
            get {
                return (System.Drawing.Bitmap)ResourceManager.GetObject("go-play", resourceCulture);
            }
        }
        
        /// <summary>
        /// Same mapping as go_play: the identifier has an underscore and the resource key "go-stop"
        /// has a hyphen, so renaming either side alone breaks the lookup.
        /// </summary>
        internal static System.Drawing.Bitmap go_stop {
            get {
                return (System.Drawing.Bitmap)ResourceManager.GetObject("go-stop", resourceCulture);
            }
        }
        
        /// <summary>
        /// Returns text through GetString instead of a cast: a missing key gives null, and a
        /// non-string resource stored under this key throws InvalidOperationException.
        /// </summary>
        internal static string SelectedUserDefColors {
            get {
                return ResourceManager.GetString("SelectedUserDefColors", resourceCulture);
            }
        }
        
        /// <summary>
        /// A string entry like SelectedUserDefColors, despite sitting among image names; callers
        /// get text, not a Bitmap.
        /// </summary>
        internal static string tree {
            get {
                return ResourceManager.GetString("tree", resourceCulture);
            }
        }
        
        internal static System.Drawing.Bitmap up_BIG {
            get {
                return (System.Drawing.Bitmap)ResourceManager.GetObject("up_BIG", resourceCulture);
            }
        }
        
        internal static System.Drawing.Bitmap window {
            get {
                return (System.Drawing.Bitmap)ResourceManager.GetObject("window", resourceCulture);
            }
        }
        
        internal static System.Drawing.Bitmap window16 {
            get {
                return (System.Drawing.Bitmap)ResourceManager.GetObject("window16", resourceCulture);
            }
        }
        
        /// <summary>
        /// Here the key itself contains the underscore, so property name and resource name match
        /// exactly.
        /// </summary>
        internal static System.Drawing.Bitmap window16_1 {
            get {
                return (System.Drawing.Bitmap)ResourceManager.GetObject("window16_1", resourceCulture);
            }
        }
        
        /// <summary>
        /// Read through the same shared manager and culture as the other properties, and null if
        /// the key is absent.
        /// </summary>
        internal static System.Drawing.Bitmap word16 {
            get {
                return (System.Drawing.Bitmap)ResourceManager.GetObject("word16", resourceCulture);
            }
        }
    }
}
