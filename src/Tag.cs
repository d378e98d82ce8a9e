using System;
using System.Globalization;
using System.Text.RegularExpressions;

namespace Logix5000.DataLog.ViewModel
{
    /// <summary>
    /// Represents a somewhat specialized kind of string apepnded to the data-logged
    /// value of a tag.
    /// </summary>
    /// <example>The tag [::Controller]Scope1.Scope2.InTag.MemberA.MemberB 
    /// can be decomposed into these specialized strings:
    /// <para>[::Controller] is the tag's controller name.</para>
    /// <para>Scope1.Scope2 is the tag's Scope.</para>
    /// <para>InTag is the top level Name.</para>
    /// <para>MemberA and MemberB are members of InTag.</para>
    /// </example>
    public sealed class Tag
    {
        #region fields

        /// <summary>
        /// The beginning of Name and Scope
        /// in a fully-qualified name.
        /// </summary>
        public static readonly String Prefix = "::";

        /// <summary>
        /// The delimiter for scopes in a Tag.
        /// </summary>
        public static readonly String ScopeDelimiter = "\\";

        /// <summary>
        /// The delimiter for members in a Tag.
        /// </summary>
        public static readonly String TagDelimiter = ".";

        /// <summary>
        /// Scope is the shortest run from the first "::" through the first "." after it, including
        /// that dot; Name is everything after it to the end. For "::Ctl\Prog.Tag.Member" the scope
        /// is "::Ctl\Prog." and the name is "Tag.Member".
        /// </summary>
        private static readonly Regex TagFullyQualifiedNameExpression = new Regex(
            @" (?<Scope>::[^.]*\.)  (?<Name>.*)$", 
            RegexOptions.Compiled | RegexOptions.IgnorePatternWhitespace );
        #endregion
        #region constructors

        /// <summary>
        /// Constructs a Tag from a pre-existing Tag.
        /// </summary>
        /// <param name="tag">The pre-existing tag.</param>
        public Tag(Tag tag)
        {
            // The copy constructor rejects null, so the Tag property getter in the view model
            // fails if the relevant tag field is unset.
            if (tag == null)
            {
                throw new ArgumentNullException("tag");
            }

            // Name and Scope are strings and settable, so a copy can be changed freely without
            // touching the source.
            Name = tag.Name;
            Scope = tag.Scope;
        }

        /// <summary>
        /// Initializes an instance of the Tag class.
        /// </summary>
        /// <param name="name">The name of the top-level tag.</param>
        /// <param name="scope">The controller and scopes in which the tag resides.</param>
        private Tag(string name, string scope)
        {
            this.Name = name;
            this.Scope = scope;
        }
        
        /// <summary>
        /// Converts the string tag format to a tag
        /// </summary>
        /// <param name="value">The string tag format.</param>
        /// <returns>The return tag.</returns>
        public static Tag FromFullyQualifiedString(string value)
        {
            if( value == null )
            {
                // Null input yields an empty tag rather than an exception, unlike FromUserString.
                return new Tag(string.Empty, string.Empty);
            }
            
            // RegEx decomposition of the tag fully-qualified name. e.g. [::Controller]Scope1.Scope2.InTag.MemberA.MemberB
            Match match = Tag.TagFullyQualifiedNameExpression.Match( value );
            if (!match.Success)
            {
                // Input without a "::" prefix followed by a dot is kept whole as the name with an
                // empty scope.
                return new Tag(value, string.Empty);
            }

            // Extracts the value of the Named replacement parameter "Name". e.g. InTag 
            string name = match.Groups["Name"].Value ?? string.Empty;

            // Extracts the value of the Named replacement parameter "Scope". e.g. ::Controller]Scope1.Scope2. 
            string scope = match.Groups["Scope"].Value ?? string.Empty;

            // Constructs the tag with the controller name, scope and name using a private constructor. 
            return new Tag(name, scope);         
        }

        /// <summary>
        /// Converts a tag string entered by the user to a tag, qualifying it with the
        /// controller name or the default scope where needed.
        /// </summary>
        public static Tag FromUserString(String value, String controllerName, String defaultScope)
        {
            if (value == null)
            {
                throw new ArgumentNullException("value");
            }

            if (controllerName == null)
            {
                throw new ArgumentNullException("controllerName");
            }

            if (defaultScope == null)
            {
                throw new ArgumentNullException("defaultScope");
            }

            // Makes the default scope end with "." so appending the value forms a scope-then-name
            // string the pattern can split.
            if (!defaultScope.EndsWith(Tag.TagDelimiter, StringComparison.OrdinalIgnoreCase))
            {
                defaultScope += Tag.TagDelimiter;
            }

            String fullyQualified;
            if (value.StartsWith(Tag.Prefix, StringComparison.OrdinalIgnoreCase))
            {
                // A value that already begins with "::" is taken as fully qualified and left
                // unchanged.
                fullyQualified = value;
            }
            else if (value.StartsWith(Tag.ScopeDelimiter, StringComparison.OrdinalIgnoreCase) ||
                     value.StartsWith(Tag.TagDelimiter, StringComparison.OrdinalIgnoreCase))
            {
                // A leading "\" or "." means the value is relative to the controller, so only "::"
                // and the controller name are prepended. For controller "Ctl", "\Prog.Tag" becomes
                // "::Ctl\Prog.Tag".
                fullyQualified = Tag.Prefix + controllerName + value;
            }
            else
            {
                // Any other value is placed under the default scope, e.g. "::Ctl\Prog." + "Tag"
                // gives "::Ctl\Prog.Tag".
                fullyQualified = defaultScope + value;
            }

            return FromFullyQualifiedString(fullyQualified);
        }
        #endregion

        #region properties

        /// <summary>
        /// Gets the tag name.
        /// </summary>
        public String Name { get; set; }

        /// <summary>
        /// Gets the tag's scope. e.g. ::[Controller]Scope1.Scope2.
        /// </summary>
        public String Scope { get; set; }

        #endregion
        #region methods
        
        /// <summary>
        /// Compares tag A to tag B case insensitively to indicate whether the two are the same name.
        /// </summary>
        /// <param name="tagA">The tag A.</param>
        /// <param name="tagB">The tag B.</param>
        /// <returns>True if the tags are the same name, false otherwise.</returns>
        /// <remarks>The tags are compared case insensitively without making any assumption about 
        /// the semantics of a valid tag name.</remarks>
        public static bool IsEquivalent(Tag tagA, Tag tagB)
        {
            // Both arguments must be non-null; a tag with null parts compares as if they were
            // empty strings.
            if (tagA == null)
            {
                throw new ArgumentNullException("tagA");
            }

            if (tagB == null)
            {
                throw new ArgumentNullException("tagB");
            }

            // Use case insensitive string comparison.
            return string.Compare(tagA.ToFullyQualifiedString(), tagB.ToFullyQualifiedString(), StringComparison.OrdinalIgnoreCase) == 0;
        }

        /// <summary>
        /// Gets the tag string as it would appear in its shortest unabiguous string form.
        /// </summary>
        /// <returns>The simplest string format that uniquely identifies 
        /// the tag relative to its controller.</returns>
        public string ToContextualString()
        {
            // Get the fully-qualified tag.
            String contextualName = this.ToFullyQualifiedString();

            // A program-scoped name is the only one that
            // can contain scope delimiters but is not fully-qualified.
            int programScopeIndex = contextualName.IndexOf(ScopeDelimiter, StringComparison.Ordinal);
            // Only when no "\" exists does the search fall back to the first ".".
            if (programScopeIndex == -1)
            {
                programScopeIndex = contextualName.IndexOf(TagDelimiter, StringComparison.Ordinal);
            }

            if (programScopeIndex == -1)
            {
                // With neither delimiter the whole fully-qualified text is returned unchanged.
                return contextualName;
            }

            // Compute the unqualified tag string and return it.
            contextualName = contextualName.Substring(programScopeIndex);
            // The delimiter itself is kept, so "::Ctl\Prog.Tag" becomes "\Prog.Tag", the relative
            // form that FromUserString qualifies with the controller again.
            return contextualName;
        }

        /// <summary>
        /// Converts the tag string to a string whose value is the same as tag itself.  
        /// </summary>
        /// <returns>The newly formatted string.</returns>
        public String ToFullyQualifiedString()
        {
            // Scope already carries its trailing ".", so plain concatenation rebuilds the name;
            // null parts become empty.
            return string.Format(CultureInfo.InvariantCulture, "{0}{1}", this.Scope ?? string.Empty, this.Name ?? string.Empty);
        }


        /// <summary>
        /// Gets a string formatted without controller or data log prefixes relative to the given controller name.
        /// </summary>
        /// <param name="controllerName">The name of the controller to use to trim the scope.</param>
        /// <returns>A trimmed scope string with no prefixes, or string.Empty if no scope.</returns>
        public string GetTrimmedScopeString(string controllerName)
        {
            string trimmed = Scope ?? string.Empty;
            if (string.IsNullOrEmpty(trimmed))
            {
                // An empty scope returns empty; controllerName is not used in that case.
                return trimmed;
            }

            // Trim the controller name and scope delimiter prefixes.
            string logicalControllerNameToTrim = Tag.Prefix + controllerName + Tag.ScopeDelimiter;
            if (Scope.StartsWith(logicalControllerNameToTrim, StringComparison.OrdinalIgnoreCase))
            {
                // For controller "Ctl", the scope "::Ctl\Prog." loses "::Ctl\" and becomes "Prog."
                // before the trailing dot is removed.
                trimmed = trimmed.Substring(logicalControllerNameToTrim.Length);
            }
            // Trim just the scope delimiter prefix.
            else if (Scope.StartsWith(Tag.Prefix, StringComparison.OrdinalIgnoreCase))
            {
                // When the controller name does not match, only "::" is removed, so a foreign
                // controller name stays in the result.
                trimmed = trimmed.Substring(Tag.Prefix.Length);
            }

            // Trim the trailing "." delimiter
            if (Scope.EndsWith(Tag.TagDelimiter, StringComparison.OrdinalIgnoreCase))
            {
                // Tests the untrimmed Scope but shortens the trimmed copy; the result for the
                // example above is "Prog".
                trimmed = trimmed.Substring(0, trimmed.Length - Tag.TagDelimiter.Length);
            }
            
            return trimmed;
        }
        #endregion
    }
}
