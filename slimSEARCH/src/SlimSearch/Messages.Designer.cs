namespace AlneNex.SlimKeys.SlimSearch {

    [global::System.Diagnostics.DebuggerNonUserCodeAttribute()]
    [global::System.CodeDom.Compiler.GeneratedCodeAttribute("System.Resources.Tools.StronglyTypedResourceBuilder", "2.0.0.0")]
    internal class Messages {

        private static global::System.Resources.ResourceManager resourceMan;

        private static global::System.Globalization.CultureInfo resourceCulture;

        [global::System.Diagnostics.CodeAnalysis.SuppressMessageAttribute("Microsoft.Performance", "CA1811:AvoidUncalledPrivateCode")]
        internal Messages() {
        }

        [global::System.ComponentModel.EditorBrowsableAttribute(global::System.ComponentModel.EditorBrowsableState.Advanced)]
        internal static global::System.Resources.ResourceManager ResourceManager {
            get {
                if (object.ReferenceEquals(resourceMan, null)) {
                    global::System.Resources.ResourceManager temp = new global::System.Resources.ResourceManager("AlneNex.SlimKeys.SlimSearch.Messages", typeof(Messages).Assembly);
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

        internal static string Always {
            get {
                return ResourceManager.GetString("Always", resourceCulture);
            }
        }

        internal static string CustomWebSearchDescription {
            get {
                return ResourceManager.GetString("CustomWebSearchDescription", resourceCulture);
            }
        }

        internal static string CustomWebSearchLabel {
            get {
                return ResourceManager.GetString("CustomWebSearchLabel", resourceCulture);
            }
        }

        internal static string Day {
            get {
                return ResourceManager.GetString("Day", resourceCulture);
            }
        }

        internal static string Days {
            get {
                return ResourceManager.GetString("Days", resourceCulture);
            }
        }

        internal static string DeleteSearchQuestionFormat {
            get {
                return ResourceManager.GetString("DeleteSearchQuestionFormat", resourceCulture);
            }
        }

        internal static string DeleteSearchTitle {
            get {
                return ResourceManager.GetString("DeleteSearchTitle", resourceCulture);
            }
        }

        internal static string HandlerDescriptionBegin {
            get {
                return ResourceManager.GetString("HandlerDescriptionBegin", resourceCulture);
            }
        }

        internal static string HandlerDescriptionEmpty {
            get {
                return ResourceManager.GetString("HandlerDescriptionEmpty", resourceCulture);
            }
        }

        internal static string HelpFirstTimeUseBody {
            get {
                return ResourceManager.GetString("HelpFirstTimeUseBody", resourceCulture);
            }
        }

        internal static string HelpFirstTimeUseTitle {
            get {
                return ResourceManager.GetString("HelpFirstTimeUseTitle", resourceCulture);
            }
        }

        internal static string HelpGettingStartedBody {
            get {
                return ResourceManager.GetString("HelpGettingStartedBody", resourceCulture);
            }
        }

        internal static string HelpGettingStartedTitle {
            get {
                return ResourceManager.GetString("HelpGettingStartedTitle", resourceCulture);
            }
        }

        internal static string Month {
            get {
                return ResourceManager.GetString("Month", resourceCulture);
            }
        }

        internal static string Months {
            get {
                return ResourceManager.GetString("Months", resourceCulture);
            }
        }

        internal static string Never {
            get {
                return ResourceManager.GetString("Never", resourceCulture);
            }
        }

        internal static string NewSlimSearchQuestion {
            get {
                return ResourceManager.GetString("NewSlimSearchQuestion", resourceCulture);
            }
        }

        internal static string NewSlimSearchTitle {
            get {
                return ResourceManager.GetString("NewSlimSearchTitle", resourceCulture);
            }
        }

        internal static string ProviderDescription {
            get {
                return ResourceManager.GetString("ProviderDescription", resourceCulture);
            }
        }

        internal static string ReplaceEntriesQuestion {
            get {
                return ResourceManager.GetString("ReplaceEntriesQuestion", resourceCulture);
            }
        }

        internal static string ReplaceEntriesTitle {
            get {
                return ResourceManager.GetString("ReplaceEntriesTitle", resourceCulture);
            }
        }

        internal static string StartProcessDescription {
            get {
                return ResourceManager.GetString("StartProcessDescription", resourceCulture);
            }
        }

        internal static string StartProcessLabel {
            get {
                return ResourceManager.GetString("StartProcessLabel", resourceCulture);
            }
        }

        internal static string UpdateEntriesErrorFormat {
            get {
                return ResourceManager.GetString("UpdateEntriesErrorFormat", resourceCulture);
            }
        }

        internal static string UpdateEntriesErrorTitle {
            get {
                return ResourceManager.GetString("UpdateEntriesErrorTitle", resourceCulture);
            }
        }

        internal static string WebAddressDescription {
            get {
                return ResourceManager.GetString("WebAddressDescription", resourceCulture);
            }
        }

        internal static string WebAddressLabel {
            get {
                return ResourceManager.GetString("WebAddressLabel", resourceCulture);
            }
        }

        internal static string Year {
            get {
                return ResourceManager.GetString("Year", resourceCulture);
            }
        }
    }
}
