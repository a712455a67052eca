/*
 * Models the version part of library display names: Parse turns a string into an exact version, a
 * template that picks the newest match through a wildcard tail, or a same-as-container marker.
 * Each kind's ToString gives back text that Parse accepts. ExactVersion converts to System.Version
 * for comparison, and NewestVersion.Evaluate picks the highest System.Version in a collection that
 * matches its fixed prefix. Unset components are stored as -1 throughout. The constructors chain,
 * so each longer form checks its shorter prefix first.
 */
using System;
using System.Collections.Generic;
using System.Diagnostics;

namespace _3S.ElreVia.ObneLia
{
    public partial class ElreViaProjectLibraryConverter
    {
        /// <summary>
        /// Base of the three version kinds; only the static Parse lives here, and callers tell the
        /// kinds apart with type tests such as "is ExactVersion".
        /// </summary>
        private abstract class AbstractVersion
        {
            /// <summary>
            /// Parse a string for a version.
            /// Currently admissible strings (in format Major[.Minor[.Sub[.Build]]])
            ///   3.2
            ///   3.2.1
            ///   3.2.1.8
            ///   *
            ///   3.*
            ///   3.2.*
            ///   3.2.1.*
            ///   =
            /// </summary>
            /// <param name="st">The string to parse</param>
            /// <returns>A version object describing this string</returns>
            /// <exception cref="System.FormatException">If this is not a valid version string</exception>
            public static AbstractVersion Parse(string st)
            {
                if (st == null)
                    throw new ArgumentNullException("st");
                // The sentinel is compared with the raw string and yields a version without any
                // numbers.
                if (st == "=")
                    return new SameAsContainerVersion();
                // Split never returns an empty array: an empty or blank string gives one empty
                // component, which is not "*" and so falls through to "Too few components".
                string[] comps = st.Trim().Split('.');
                Debug.Assert(comps != null && comps.Length > 0);
                try
                {
                    // check for wildcard usage
                    if (comps[comps.Length - 1] == "*")
                    {
                        switch (comps.Length)
                        {
                            case 1: return new NewestVersion();
                            // The wildcard forms keep the numbers before the "*": "3.2.*" gives
                            // Major 3, Minor 2, Build -1.
                            case 2: return new NewestVersion(int.Parse(comps[0]));
                            case 3: return new NewestVersion(
                                int.Parse(comps[0]), int.Parse(comps[1]));
                            case 4: return new NewestVersion(
                                int.Parse(comps[0]), int.Parse(comps[1]), int.Parse(comps[2]));
                            default: throw new FormatException("Too many components");
                        }
                    }
                    // construct exact version object from remaining combinations
                    switch (comps.Length)
                    {
                        // A lone number such as "3" is rejected; an exact version needs at least
                        // major and minor.
                        case 1: throw new FormatException("Too few components");
                        case 2: return new ExactVersion(
                            int.Parse(comps[0]), int.Parse(comps[1]));
                        case 3: return new ExactVersion(
                            int.Parse(comps[0]), int.Parse(comps[1]), int.Parse(comps[2]));
                        case 4: return new ExactVersion(
                            int.Parse(comps[0]), int.Parse(comps[1]), int.Parse(comps[2]), int.Parse(comps[3]));
                        default: throw new FormatException("Too many components");
                    }
                }
                catch (ArgumentOutOfRangeException e)
                { throw new FormatException("One component is out of range", e); }
            }
        }

        private class ExactVersion
            : AbstractVersion
        {
            /// <summary>
            /// Build and Revision are -1 when not given; Revision can only be set when Build is,
            /// because the constructors chain.
            /// </summary>
            public readonly int Major, Minor, Build, Revision;

            public ExactVersion(int nMajor, int nMinor)
                : base()
            {
                if (nMajor < 0)
                    throw new ArgumentOutOfRangeException("nMajor");
                if (nMinor < 0)
                    throw new ArgumentOutOfRangeException("nMinor");
                Major = nMajor;
                Minor = nMinor;
                // The longer constructors chain through this one and then overwrite these -1
                // defaults.
                Build = -1;
                Revision = -1;
            }

            public ExactVersion(int nMajor, int nMinor, int nBuild)
                : this(nMajor, nMinor)
            {
                if (nBuild < 0)
                    throw new ArgumentOutOfRangeException("nBuild");
                Build = nBuild;
            }

            public ExactVersion(int nMajor, int nMinor, int nBuild, int nRevision)
                : this(nMajor, nMinor, nBuild)
            {
                if (nRevision < 0)
                    throw new ArgumentOutOfRangeException("nRevision");
                Revision = nRevision;
            }

            public override string ToString()
            {
                // A two-part version prints "3.2"; Revision is printed only inside the Build
                // branch, which matches the constructor chain.
                string st = string.Format("{0}.{1}", Major, Minor);
                if (Build >= 0)
                {
                    st += string.Format(".{0}", Build);
                    if (Revision >= 0)
                        st += string.Format(".{0}", Revision);
                }
                return st;
            }

            public Version ToVersion()
            {
                // Picks the System.Version constructor with as many parts as were given, so 3.2
                // and 3.2.0 stay distinct values.
                if (Revision >= 0)
                    return new Version(Major, Minor, Build, Revision);
                else if (Build >= 0)
                    return new Version(Major, Minor, Build);
                else
                    return new Version(Major, Minor);
            }
        }

        private class NewestVersion
            : AbstractVersion
        {
            /// <summary>
            /// -1 marks the wildcard position and every position after it: "3.*" is Major 3 with
            /// Minor and Build both -1.
            /// </summary>
            public readonly int Major, Minor, Build;

            public NewestVersion()
                : base()
            {
                Major = -1;
                Minor = -1;
                Build = -1;
            }

            public NewestVersion(int nMajor)
                : this()
            {
                if (nMajor < 0)
                    throw new ArgumentOutOfRangeException("nMajor");
                Major = nMajor;
                Minor = -1;
                Build = -1;
            }

            public NewestVersion(int nMajor, int nMinor)
                : this(nMajor)
            {
                if (nMinor < 0)
                    throw new ArgumentOutOfRangeException("nMinor");
                Minor = nMinor;
                Build = -1;
            }

            public NewestVersion(int nMajor, int nMinor, int nBuild)
                : this(nMajor, nMinor)
            {
                if (nBuild < 0)
                    throw new ArgumentOutOfRangeException("nBuild");
                Build = nBuild;
            }

            public override string ToString()
            {
                // Mirrors Parse, so Parse(x.ToString()) gives an equal template.
                if (Major < 0)
                    return "*";
                else if (Minor < 0)
                    return string.Format("{0}.*", Major);
                else if (Build < 0)
                    return string.Format("{0}.{1}.*", Major, Minor);
                else
                    return string.Format("{0}.{1}.{2}.*", Major, Minor, Build);
            }

            /// <summary>
            /// Finds the newest version matching this version template
            /// that is in the supplied collection.
            /// </summary>
            /// <param name="versions">The collection of versions</param>
            /// <returns>The newest version that matches this template version or null if none was found</returns>
            /// <exception cref="System.ArgumentNullException">If the collection is null</exception>
            public Version Evaluate(ICollection<Version> versions)
            {
                // Keeps the largest match by System.Version ordering: template 3.2.* over {3.2.1,
                // 3.2.5, 3.3.0} gives 3.2.5. An empty collection or no match gives null.
                Version ret = null;
                if (versions == null)
                    throw new ArgumentNullException("versions");
                foreach (Version v in versions)
                    if (this.Matches(v))
                        if (ret == null || v > ret)
                            ret = v;
                return ret;
            }

            private bool Matches(Version version)
            {
                Debug.Assert(version != null);
                if (this.Major < 0)
                    return true;
                else if (this.Minor < 0)
                    return version.Major == this.Major;
                else if (this.Build < 0)
                    return version.Major == this.Major && version.Minor == this.Minor;
                else
                    return version.Major == this.Major && version.Minor == this.Minor && version.Build == this.Build;
            }
        }

        /// <summary>
        /// Marker kind for "=", carrying no numbers; ToString returns the string that Parse maps to
        /// it.
        /// </summary>
        private class SameAsContainerVersion
            : AbstractVersion
        {
            public override string ToString()
            {
                return "=";
            }
        }
    }
}
