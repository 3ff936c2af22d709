namespace IOSample.Properties {
    /// <summary>
    ///   ãã­ã¼ãã©ã¤ãºèª­ã¿è¾¼ã¿ãªã©ã«ä½¿ç¨ãããå¼·ãå㶠​​ãªã½ã¼ã¹ã®ãã¹ãªã©ã
    /// </summary>
    // ããã®ã¯ã©ã¹ã¯ StronglyTypedResourceBuilder
    // ç±ç± ãã¼ã« ãã¯ã©ã¹ã§ã¯ãªã¼ããã¡ã³ãããããã¾ããï¼
    // ã¡ã³ããã¢ã«ã¨ãã¦ ResGen ãå®è¡ãããå ´åããã¯ãã¡ã¤ã« .ResX ã®ãã¼ãããããã
    // å¥ã®ãã¼ãã«å¤æ´ããããå ´åã¯ãResGen ãåå®è¡ãããããVisual Studio ãå·æ°
    // ãããã¾ãããã³ãã¤ã«ãã¦ãã ããã
    [global::System.CodeDom.Compiler.GeneratedCodeAttribute("System.Resources.Tools.StronglyTypedResourceBuilder", "15.0.0.0")]
    [global::System.Diagnostics.DebuggerNonUserCodeAttribute()]
    [global::System.Runtime.CompilerServices.CompilerGeneratedAttribute()]
    internal class Resources {
        
        private static global::System.Resources.ResourceManager resourceMan;
        
        private static global::System.Globalization.CultureInfo resourceCulture;
        
        [global::System.Diagnostics.CodeAnalysis.SuppressMessageAttribute("Microsoft.Performance", "CA1811:AvoidUncalledPrivateCode")]
        internal Resources() {
        }
        
        /// <summary>
        ///   ãã®ã¯ã©ã¹ã§ä½¿ç¨ããã­ãã¼ãã©ã¤ãºæå­åãæ»ã
        /// </summary>
        [global::System.ComponentModel.EditorBrowsableAttribute(global::System.ComponentModel.EditorBrowsableState.Advanced)]
        internal static global::System.Resources.ResourceManager ResourceManager {
            get {
                if (object.ReferenceEquals(resourceMan, null)) {
                    global::System.Resources.ResourceManager temp = new global::System.Resources.ResourceManager("IOSample.Properties.Resources", typeof(Resources).Assembly);
                    resourceMan = temp;
                }
                return resourceMan;
            }
        }
        
        /// <summary>
        ///   ãã®å¼·ãå㶠​​ãªã½ã¼ã¹ã¯ã©ã¹ãä½¿ç¨ãã¦ãå¨ã¦ã®ãªã½ã¼ã¹ã«å¯¾ããç¾å¨ã®ã¹ã¬ããã¯ã¼ã¯ã¢ã¦
        ///   è¦åã¼ã¤ãªã¼ãã¼ãè¨­å®ãã¾ãã
        /// </summary>
        [global::System.ComponentModel.EditorBrowsableAttribute(global::System.ComponentModel.EditorBrowsableState.Advanced)]
        internal static global::System.Globalization.CultureInfo Culture {
            get {
                return resourceCulture;
            }
            set {
                resourceCulture = value;
            }
        }
    }
}
