using System;

#pragma warning disable 1591

namespace ObreVik
{

	/// <summary>
	/// Indicates that the value of the marked element could be <c>null</c> sometimes,
	/// so the check for <c>null</c> is necessary before its usage
	/// </summary>
	/// <example><code>
	/// [CanBeNull] public object Test() { return null; }
	/// public void UseTest() {
	///   var p = Test();
	///   var s = p.ToString(); // Warning: Possible 'System.NullReferenceException'
	/// }
	/// </code></example>
	[AttributeUsage(
		AttributeTargets.Method | AttributeTargets.Parameter | AttributeTargets.Property |
		AttributeTargets.Delegate | AttributeTargets.Field, AllowMultiple = false, Inherited = true)]
	public sealed class CanBeNullAttribute : Attribute { }

	/// <summary>
	/// Indicates that the value of the marked element could never be <c>null</c>
	/// </summary>
	/// <example><code>
	/// [NotNull] public object Foo() {
	///   return null; // Warning: Possible 'null' assignment
	/// }
	/// </code></example>
	[AttributeUsage(
		AttributeTargets.Method | AttributeTargets.Parameter | AttributeTargets.Property |
		AttributeTargets.Delegate | AttributeTargets.Field, AllowMultiple = false, Inherited = true)]
	public sealed class NotNullAttribute : Attribute { }

	/// <summary>
	/// Indicates that the marked method builds string by format pattern and (optional) arguments.
	/// Parameter, which contains format string, should be given in constructor. The format string
	/// should be in <see cref="string.Format(IFormatProvider,string,object[])"/>-like form
	/// </summary>
	/// <example><code>
	/// [StringFormatMethod("message")]
	/// public void ShowError(string message, params object[] args) { /* do something */ }
	/// public void Foo() {
	///   ShowError("Failed: {0}"); // Warning: Non-existing argument in format string
	/// }
	/// </code></example>
	[AttributeUsage(AttributeTargets.Constructor | AttributeTargets.Method, AllowMultiple = false, Inherited = true)]
	public sealed class StringFormatMethodAttribute : Attribute
	{
		/// <param name="formatParameterName">
		/// Specifies which parameter of an annotated method should be treated as format-string
		/// </param>
		public StringFormatMethodAttribute(string formatParameterName)
		{
			// The name should match a parameter of the annotated method. Nothing checks this at
			// runtime.
			FormatParameterName = formatParameterName;
		}

		public string FormatParameterName { get; private set; }
	}

	/// <summary>
	/// Indicates that the function argument should be string literal and match one 
	/// of the parameters of the caller function. For example, ReSharper annotates 
	/// the parameter of <see cref="System.ArgumentNullException"/>
	/// </summary>
	/// <example><code>
	/// void Foo(string param) {
	///   if (param == null)
	///     throw new ArgumentNullException("par"); // Warning: Cannot resolve symbol
	/// }
	/// </code></example>
	[AttributeUsage(AttributeTargets.Parameter, AllowMultiple = false, Inherited = true)]
	public sealed class InvokerParameterNameAttribute : Attribute { }

	/// <summary>
	/// Indicates that the marked parameter should be localized, for example an undecorated string.
	/// </summary>
	/// <example><code>
	/// [Localizable(false)]
	/// public string Foo(string param) {
	///   return String.Concat(param, "bar"); // No warnings
	/// }
	/// </code></example>
	[AttributeUsage(AttributeTargets.All, AllowMultiple = false, Inherited = true)]
	public sealed class LocalizationRequiredAttribute : Attribute
	{
		/// <summary>
		/// Without an argument, the marked element counts as requiring localization.
		/// </summary>
		public LocalizationRequiredAttribute() : this(true) { }
		public LocalizationRequiredAttribute(bool required)
		{
			Required = required;
		}

		public bool Required { get; private set; }
	}

	/// <summary>
	/// Indicates that marked element should be compared by value rather than by reference.
	/// </summary>
	[AttributeUsage(
		AttributeTargets.Interface | AttributeTargets.Class | AttributeTargets.Struct,
		AllowMultiple = false, Inherited = true)]
	public sealed class CannotApplyEqualityOperatorAttribute : Attribute { }

	/// <summary>
	/// When applied to the target type specifies the additional type
	/// marked type should be derived from.
	/// </summary>
	[AttributeUsage(AttributeTargets.Class,
		AllowMultiple = true, Inherited = true)]
	[BaseTypeRequired(typeof(Attribute))]
	public sealed class BaseTypeRequiredAttribute : Attribute
	{
		/// <param name="baseType">
		/// Specifies which type should be inherited from
		/// </param>
		public BaseTypeRequiredAttribute([NotNull] Type baseType)
		{
			// A null type is flagged only through the NotNull mark; nothing here rejects it.
			BaseType = baseType;
		}

		[NotNull] 
		public Type BaseType { get; private set; }
	}

	/// <summary>
	/// A marker for parameters only. Like every attribute in this file, it changes no runtime
	/// behavior and matters only to tools that read it.
	/// </summary>
	[AttributeUsage(AttributeTargets.Parameter, Inherited = true)]
	public sealed class InstantHandleAttribute : Attribute { }

	/// <summary>
	/// Indicates that a method does not make any observable state changes.
	/// The same as System.Diagnostics.Contracts.PureAttribute
	/// </summary>
	/// <example><code>
	/// [Pure] private int Multiply(int x, int y) { return x * y; }
	/// public void Foo() {
	///   const int a = 2, b = 2;
	///   Multiply(a, b); // Waring: Return value of pure method is not used
	/// }
	/// </code></example>
	[AttributeUsage(AttributeTargets.Method, Inherited = true)]
	public sealed class PureAttribute : Attribute { }

}

namespace ObreVik
{
	// ASP.NET MVC attributes

	[AttributeUsage(AttributeTargets.Assembly, AllowMultiple=true)]
	public sealed class AspMvcAreaMasterLocationFormatAttribute : Attribute {
		/// <summary>
		/// This and the five attributes below mark the assembly and may repeat. Each discards its
		/// format argument, so the value exists only in assembly metadata for tools to read.
		/// </summary>
		public AspMvcAreaMasterLocationFormatAttribute(string format) { }
	}

	[AttributeUsage(AttributeTargets.Assembly, AllowMultiple=true)]
	public sealed class AspMvcAreaPartialViewLocationFormatAttribute : Attribute {
		public AspMvcAreaPartialViewLocationFormatAttribute(string format) { }
	}

	[AttributeUsage(AttributeTargets.Assembly, AllowMultiple=true)]
	public sealed class AspMvcAreaViewLocationFormatAttribute : Attribute {
		public AspMvcAreaViewLocationFormatAttribute(string format) { }
	}

	[AttributeUsage(AttributeTargets.Assembly, AllowMultiple=true)]
	public sealed class AspMvcMasterLocationFormatAttribute : Attribute {
		public AspMvcMasterLocationFormatAttribute(string format) { }
	}

	[AttributeUsage(AttributeTargets.Assembly, AllowMultiple=true)]
	public sealed class AspMvcPartialViewLocationFormatAttribute : Attribute {
		public AspMvcPartialViewLocationFormatAttribute(string format) { }
	}

	[AttributeUsage(AttributeTargets.Assembly, AllowMultiple=true)]
	public sealed class AspMvcViewLocationFormatAttribute : Attribute {
		public AspMvcViewLocationFormatAttribute(string format) { }
	}


	/// <summary>
	/// ASP.NET MVC attribute. Indicates that a parameter is an MVC master.
	/// Allows ReSharper to provide completion and navigation to master pages.
	/// </summary>
	[AttributeUsage(AttributeTargets.Parameter)]
	public sealed class AspMvcMasterAttribute : Attribute {}

	/// <summary>
	/// ASP.NET MVC attribute. Indicates that a parameter is an MVC model type.
	/// </summary>
	[AttributeUsage(AttributeTargets.Parameter)]
	public sealed class AspMvcModelTypeAttribute : Attribute {}

	/// <summary>
	/// ASP.NET MVC attribute. Indicates that a parameter is an MVC partial view.
	/// Allows ReSharper to provide completion and navigation to partial views.
	/// </summary>
	/// <example><code>
	/// // "~" refers to the current project root.
	/// [AspMvcPartialView] public ActionResult RenderPartial(string partial);
	/// </code></example>
	[AttributeUsage(AttributeTargets.Parameter | AttributeTargets.Method)]
	public sealed class AspMvcPartialViewAttribute : PathReferenceAttribute { }

	/// <summary>
	/// May mark single methods or whole classes.
	/// </summary>
	[AttributeUsage(AttributeTargets.Method | AttributeTargets.Class)]
	public sealed class AspMvcSupressViewErrorAttribute : Attribute {}

	/// <summary>
	/// A parameter-only marker with no members.
	/// </summary>
	[AttributeUsage(AttributeTargets.Parameter)]
	public sealed class AspMvcDisplayTemplateAttribute : Attribute {}

	/// <summary>
	/// A parameter-only marker with no members.
	/// </summary>
	[AttributeUsage(AttributeTargets.Parameter)]
	public sealed class AspMvcEditorTemplateAttribute : Attribute {}

	/// <summary>
	/// ASP.NET MVC attribute. Indicates that a parameter is an MVC template.
	/// Allows ReSharper to provide completion and navigation to view templates.
	/// </summary>
	/// <example><code>
	/// // "viewNames" always refer to ~/Views/[controller]/*.cshtml
	/// [AspMvcTemplate] public ActionResult RenderTemplate(string view);
	/// </code></example>
	[AttributeUsage(AttributeTargets.Parameter)]
	public sealed class AspMvcTemplateAttribute : Attribute {}

	/// <summary>
	/// ASP.NET MVC attribute. Indicates that a parameter is an MVC view.
	/// Allows ReSharper to provide completion and navigation to views.
	/// </summary>
	/// <example><code>
	/// [AspMvcView] public ActionResult Partial(string viewName);
	/// </code></example>
	[AttributeUsage(AttributeTargets.Parameter | AttributeTargets.Method)]
	public sealed class AspMvcViewAttribute : PathReferenceAttribute { }

	/// <summary>
	/// ASP.NET MVC attribute. When applied to a parameter of an attribute,
	/// indicates that this parameter is an MVC action name.
	/// </summary>
	/// <example><code>
	/// [ActionName("Foo")]
	/// public ActionResult Login(string returnUrl) {
	///   ViewBag.ReturnUrl = Url.Action("Foo"); // OK
	///   return RedirectToAction("Bar"); // Error: Cannot resolve action
	/// }
	/// </code></example>
	[AttributeUsage(AttributeTargets.Parameter | AttributeTargets.Property)]
	public sealed class AspMvcActionSelectorAttribute : Attribute { }

	/// <summary>
	/// Inherited lets methods that override a marked method carry the mark too.
	/// </summary>
	[AttributeUsage(AttributeTargets.Parameter | AttributeTargets.Method,
		Inherited = true)]
	public sealed class RazorSectionAttribute : Attribute { }
}
