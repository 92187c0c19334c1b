using System;
using System.ComponentModel;
using System.Diagnostics;
using System.Runtime.CompilerServices;
namespace System.Runtime.CompilerServices {
    /// <summary>Indicates that a method is an extension method, or that a class or assembly contains extension methods.</summary>
    [EditorBrowsable(EditorBrowsableState.Never), AttributeUsage(AttributeTargets.Assembly | AttributeTargets.Class | AttributeTargets.Method, Inherited=false), DebuggerNonUserCode]
    public class ExtensionAttribute : Attribute {
        /// <summary>
        /// Declaring this attribute lets extension methods compile against a framework that does
        /// not define it.
        /// </summary>
        public ExtensionAttribute() {
        }
    }
}
