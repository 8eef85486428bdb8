using System;
using System.Diagnostics.CodeAnalysis;
using System.Linq;
using System.Runtime.CompilerServices;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Interop;

// ReSharper disable once CheckNamespace

namespace CommonControls.Annotations {
    /// <summary>
    ///   Indicates that the value of the marked type (or its derivatives)
    ///   cannot be compared using '==' or '!=' operators and <c>Equals()</c>
    ///   should be used instead. However, using '==' or '!=' for comparison
    ///   with <c>null</c> is always permitted.
    /// </summary>
    /// <example><code>
    /// [CannotApplyEqualityOperator]
    /// class NoEquality { }
    /// class UsesNoEquality {
    ///   void Test() {
    ///     var ca1 = new NoEquality();
    ///     var ca2 = new NoEquality();
    ///     if (ca1 != null) { // OK
    ///       bool condition = ca1 == ca2; // Warning
    ///     }
    ///   }
    /// }
    /// </code></example>
    [AttributeUsage(
        AttributeTargets.Interface | AttributeTargets.Class | AttributeTargets.Struct)]
    public sealed class CannotApplyEqualityOperatorAttribute : Attribute {
        public CannotApplyEqualityOperatorAttribute() { }
    }

    /// <summary>
    ///   When applied to a target attribute, specifies a requirement for any type marked
    ///   with the target attribute to implement or inherit specific type or types.
    /// </summary>
    /// <example><code>
    /// [BaseTypeRequired(typeof(IComponent)] // Specify requirement
    /// public class ComponentAttribute : Attribute { }
    ///
    /// [Component] // ComponentAttribute requires implementing IComponent interface
    /// public class MyComponent : IComponent { }
    /// </code></example>
    [AttributeUsage(AttributeTargets.Class,
                    AllowMultiple = true)]
    [BaseTypeRequired(typeof(Attribute))]
    public sealed class BaseTypeRequiredAttribute : Attribute {
        /// <summary>
        /// The base type is stored exactly as passed, without checks. The NotNull marks tell
        /// analysis tools that callers must supply a type and that readers may rely on getting one.
        /// AllowMultiple lets one attribute require several base types, one instance each.
        /// </summary>
        public BaseTypeRequiredAttribute([NotNull] Type baseType) {
            BaseType = baseType;
        }

        /// <summary>
        /// The private setter means the value is fixed once the constructor runs. Attribute
        /// instances can then be shared by readers without it changing underneath them.
        /// </summary>
        [NotNull]
        public Type BaseType { get; private set; }
    }

    /// <summary>
    ///   Tells code analysis engine if the parameter is completely handled when the invoked method
    ///   is on stack.
    ///   If the parameter is delegate, indicates that delegate is executed while the method is
    ///   executed. If the parameter is enumerable, indicates that it is enumerated while the method
    ///   is executed.
    /// </summary>
    [AttributeUsage(AttributeTargets.Parameter, Inherited = true)]
    public sealed class InstantHandleAttribute : Attribute {
        /// <summary>
        /// Inherited is true, so overriding members keep the promise that the argument is consumed
        /// before the call returns. Overrides must therefore not store the delegate or enumerable
        /// for later use.
        /// </summary>
        public InstantHandleAttribute() { }
    }

    /// <summary>
    ///   Indicates that a method does not make any observable state changes.
    ///   The same as <code>System.Diagnostics.Contracts.PureAttribute</code>.
    /// </summary>
    /// <example><code>
    /// [Pure] int Multiply(int x, int y) =&gt; x * y;
    ///
    /// void M() {
    ///   Multiply(123, 42); // Waring: Return value of pure method is not utilized
    /// }
    /// </code></example>
    [AttributeUsage(AttributeTargets.Method, Inherited = true)]
    public sealed class PureAttribute : Attribute {
        /// <summary>
        /// This has no effect at run time. Its only effect is that analysis tools warn when a
        /// call's return value is discarded, so it belongs only on methods whose result is the
        /// point of calling them.
        /// </summary>
        public PureAttribute() { }
    }

    // ASP.NET MVC attributes: http://www.asp.net/mvc

    [AttributeUsage(AttributeTargets.Assembly, AllowMultiple = true)]
    public sealed class AspMvcAreaMasterLocationFormatAttribute : Attribute {
        /// <summary>
        /// The format argument is neither stored nor exposed. It lives only in the attribute's
        /// metadata, where analysis tools read it from the constructor arguments. Because the
        /// attribute targets the assembly with AllowMultiple, several formats can be declared side
        /// by side.
        /// </summary>
        public AspMvcAreaMasterLocationFormatAttribute(string format) { }
    }

    [AttributeUsage(AttributeTargets.Assembly, AllowMultiple = true)]
    public sealed class AspMvcAreaPartialViewLocationFormatAttribute : Attribute {
        public AspMvcAreaPartialViewLocationFormatAttribute(string format) { }
    }

    [AttributeUsage(AttributeTargets.Assembly, AllowMultiple = true)]
    public sealed class AspMvcAreaViewLocationFormatAttribute : Attribute {
        public AspMvcAreaViewLocationFormatAttribute(string format) { }
    }

    [AttributeUsage(AttributeTargets.Assembly, AllowMultiple = true)]
    public sealed class AspMvcMasterLocationFormatAttribute : Attribute {
        public AspMvcMasterLocationFormatAttribute(string format) { }
    }

    [AttributeUsage(AttributeTargets.Assembly, AllowMultiple = true)]
    public sealed class AspMvcPartialViewLocationFormatAttribute : Attribute {
        public AspMvcPartialViewLocationFormatAttribute(string format) { }
    }

    [AttributeUsage(AttributeTargets.Assembly, AllowMultiple = true)]
    public sealed class AspMvcViewLocationFormatAttribute : Attribute {
        public AspMvcViewLocationFormatAttribute(string format) { }
    }

    /// <summary>
    ///   ASP.NET MVC attribute. Indicates that a parameter is an MVC Master. Use this attribute
    ///   for custom wrappers similar to <code>System.Web.Mvc.Controller.View(String, String)</code>.
    /// </summary>
    [AttributeUsage(AttributeTargets.Parameter)]
    public sealed class AspMvcMasterAttribute : Attribute {
        public AspMvcMasterAttribute() { }
    }

    /// <summary>
    ///   ASP.NET MVC attribute. Indicates that a parameter is an MVC model type.
    ///   Use this attribute for custom wrappers similar to
    ///   <code>System.Web.Mvc.Controller.View(String, Object)</code>.
    /// </summary>
    [AttributeUsage(AttributeTargets.Parameter)]
    public sealed class AspMvcModelTypeAttribute : Attribute {
        public AspMvcModelTypeAttribute() { }
    }

    /// <summary>
    ///   ASP.NET MVC attribute. If applied to a parameter, indicates that
    ///   the parameter is an MVC partial view. If applied to a method,
    ///   the MVC partial view name is calculated implicitly from the context.
    ///   Use this attribute for custom wrappers similar to
    ///   <code>System.Web.Mvc.Html.RenderPartialExtensions.RenderPartial(HtmlHelper, String)</code>.
    /// </summary>
    [AttributeUsage(AttributeTargets.Method | AttributeTargets.Parameter)]
    public sealed class AspMvcPartialViewAttribute : PathReferenceAttribute { }

    /// <summary>
    ///   ASP.NET MVC attribute. Allows disabling inspections for MVC views within a class or a method.
    /// </summary>
    [AttributeUsage(AttributeTargets.Method | AttributeTargets.Class)]
    public sealed class AspMvcSupressViewErrorAttribute : Attribute {
        public AspMvcSupressViewErrorAttribute() { }
    }

    /// <summary>
    ///   ASP.NET MVC attribute. Indicates that a parameter is an MVC display template.
    ///   Use this attribute for custom wrappers similar to
    ///   <code>System.Web.Mvc.Html.DisplayExtensions.DisplayForModel(HtmlHelper, String)</code>.
    /// </summary>
    [AttributeUsage(AttributeTargets.Parameter)]
    public sealed class AspMvcDisplayTemplateAttribute : Attribute {
        public AspMvcDisplayTemplateAttribute() { }
    }

    /// <summary>
    ///   ASP.NET MVC attribute. Indicates that a parameter is an MVC editor template.
    ///   Use this attribute for custom wrappers similar to
    ///   <code>System.Web.Mvc.Html.EditorExtensions.EditorForModel(HtmlHelper, String)</code>.
    /// </summary>
    [AttributeUsage(AttributeTargets.Parameter)]
    public sealed class AspMvcEditorTemplateAttribute : Attribute {
        public AspMvcEditorTemplateAttribute() { }
    }

    /// <summary>
    ///   ASP.NET MVC attribute. Indicates that a parameter is an MVC template.
    ///   Use this attribute for custom wrappers similar to
    ///   <code>System.ComponentModel.DataAnnotations.UIHintAttribute(System.String)</code>.
    /// </summary>
    [AttributeUsage(AttributeTargets.Parameter)]
    public sealed class AspMvcTemplateAttribute : Attribute {
        public AspMvcTemplateAttribute() { }
    }

    /// <summary>
    ///   ASP.NET MVC attribute. If applied to a parameter, indicates that
    ///   the parameter is an MVC view. If applied to a method,
    ///   the MVC view name is calculated implicitly from the context.
    ///   Use this attribute for custom wrappers similar to
    ///   <code>System.Web.Mvc.Controller.View(Object)</code>.
    /// </summary>
    [AttributeUsage(AttributeTargets.Method | AttributeTargets.Parameter)]
    public sealed class AspMvcViewAttribute : PathReferenceAttribute { }

    /// <summary>
    ///   ASP.NET MVC attribute. When applied to a parameter of an attribute,
    ///   indicates that this parameter is an MVC action name.
    /// </summary>
    /// <example><code>
    /// [ActionName("Foo")]
    /// public ActionResult Login(string returnUrl) {
    ///   ViewBag.ReturnUrl = Url.Action("Foo"); // OK
    ///   return RedirectToAction("Bar"); // Error: Cannot resolve action
    /// }
    /// </code></example>
    [AttributeUsage(AttributeTargets.Property | AttributeTargets.Parameter)]
    public sealed class AspMvcActionSelectorAttribute : Attribute { }

    /// <summary>
    /// Inherited is true, so an override of a marked method keeps the mark without repeating it.
    /// </summary>
    [AttributeUsage(AttributeTargets.Method | AttributeTargets.Parameter,
                    Inherited = true)]
    public sealed class RazorSectionAttribute : Attribute { }

    /// <summary>
    ///   Lets you specify a non-localized string explicitly where localization
    ///   is suggested. This attribute allows you to suppress
    ///   "LocalizableElement" inspection for cases like:
    ///   <code>[LocalizationRequired(false)]
    ///   public bool Flag { get; set; }</code>
    /// </summary>
    [AttributeUsage(AttributeTargets.All)]
    public sealed class LocalizationRequiredAttribute : Attribute {
        /// <summary>
        /// Chaining to the bool constructor with true means a bare [LocalizationRequired] asks for
        /// localization. Only an explicit false switches the inspection off, so changing this
        /// default would flip the meaning of every unargumented use.
        /// </summary>
        public LocalizationRequiredAttribute() : this(true) { }

        public LocalizationRequiredAttribute(bool required) {
            Required = required;
        }

        /// <summary>
        /// Fixed at construction like the other attribute properties here, so the only way to set
        /// it is through a constructor argument.
        /// </summary>
        public bool Required { get; private set; }
    }

    /// <summary>
    ///   Indicates that the marked method takes a format string, held in the named parameter,
    ///   followed by its format arguments.
    /// </summary>
    [AttributeUsage(AttributeTargets.Constructor | AttributeTargets.Method,
                    AllowMultiple = false)]
    public sealed class StringFormatMethodAttribute : Attribute {
        /// <summary>
        /// The argument is the name of a parameter on the marked constructor or method, not a
        /// format string. It must match that parameter's declared name exactly, so nameof keeps it
        /// in step when the parameter is renamed. AllowMultiple is false, so a method can declare
        /// only one format parameter.
        /// </summary>
        public StringFormatMethodAttribute(string formatParameterName) {
            FormatParameterName = formatParameterName;
        }

        public string FormatParameterName { get; private set; }
    }

    /// <summary>
    /// This attribute has no members. Its presence on a parameter is the whole signal, and no name
    /// or value is carried.
    /// </summary>
    [AttributeUsage(AttributeTargets.Parameter)]
    public sealed class InvokerParameterNameAttribute : Attribute { }

    /// <summary>
    /// Marks a parameter or member that holds a path to a file or folder; the ASP.NET MVC view
    /// attributes above build on it.
    /// </summary>
    [AttributeUsage(AttributeTargets.Parameter | AttributeTargets.Method)]
    public class PathReferenceAttribute : Attribute { }

    /// <summary>
    /// Marks an element that can never be null, for analysis tools.
    /// </summary>
    [AttributeUsage(AttributeTargets.Method | AttributeTargets.Parameter | AttributeTargets.Property | AttributeTargets.Delegate | AttributeTargets.Field | AttributeTargets.Event)]
    public sealed class NotNullAttribute : Attribute { }
}
