namespace AlneNex.SlimKeys.SlimSmoke
{
	/// <summary>
	///   A strongly-typed resource class, for looking up localized strings, etc.
	/// </summary>
	[global::System.CodeDom.Compiler.GeneratedCodeAttribute("System.Resources.Tools.StronglyTypedResourceBuilder", "2.0.0.0")]
	[global::System.Diagnostics.DebuggerNonUserCodeAttribute()]
	[global::System.Runtime.CompilerServices.CompilerGeneratedAttribute()]
	internal class Messages
	{
		private static global::System.Resources.ResourceManager resourceMan;

		private static global::System.Globalization.CultureInfo resourceCulture;

		internal Messages()
		{
		}

		/// <summary>
		///   Returns the cached ResourceManager instance used by this class.
		/// </summary>
		internal static global::System.Resources.ResourceManager ResourceManager
		{
			get
			{
				if ((resourceMan == null))
				{
					resourceMan = new global::System.Resources.ResourceManager("AlneNex.SlimKeys.SlimSmoke.Messages", typeof(Messages).Assembly);
				}
				return resourceMan;
			}
		}

		internal static global::System.Globalization.CultureInfo Culture
		{
			get { return resourceCulture; }
			set { resourceCulture = value; }
		}

		internal static string HelpFirstTimeUseBody
		{
			get { return ResourceManager.GetString("HelpFirstTimeUseBody", resourceCulture); }
		}

		internal static string HelpFirstTimeUseTitle
		{
			get { return ResourceManager.GetString("HelpFirstTimeUseTitle", resourceCulture); }
		}

		internal static string HelpGettingStartedBody
		{
			get { return ResourceManager.GetString("HelpGettingStartedBody", resourceCulture); }
		}

		internal static string HelpGettingStartedTitle
		{
			get { return ResourceManager.GetString("HelpGettingStartedTitle", resourceCulture); }
		}

		internal static string ProviderDescription
		{
			get { return ResourceManager.GetString("ProviderDescription", resourceCulture); }
		}
	}
}
