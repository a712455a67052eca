/*
 * Installs several entries into ManagedLibraryManager and calls the private static
 * FindNewestCandidatesForPlaceholder through reflection for "Drive". One result per title and
 * company is expected: 3.10 beats 3.9 and 3.2.0, so versions compare by number and not as text.
 * Versions "4.*", "=" and "5.x", the blank title and the entry whose last argument is "Other" are
 * all left out. The company with only version 2.0 still gets its own entry, listed first.
 */
using System.Reflection;
using _3S.ElreVia.LibManObject;
using _3S.ElreVia.ObneLia;
using Xunit;

namespace ObneLia.Tests
{
	/// <summary>
	/// The choice of an installed library for a 2.3 library reference.
	/// </summary>
	public class LibraryRuleTests
	{
		[Fact]
		public void TheNewestExactVersionWinsPerTitleAndCompany()
		{
			// This starts the host before the library manager is used.
			Assert.NotNull(Host.ObjectMgr);
			ManagedLibraryManager libraries = ManagedLibraryManager.Instance;
			libraries.Install("Drive", "3.9", "Acme", "Drive");
			libraries.Install("Drive", "3.10", "Acme", "Drive");
			libraries.Install("Drive", "3.2.0", "Acme", "Drive");
			libraries.Install("Drive", "2.0", "Demo", "Drive");
			libraries.Install("Drive", "4.*", "Acme", "Drive");
			libraries.Install("Drive", "=", "Acme", "Drive");
			libraries.Install("Drive", "5.x", "Acme", "Drive");
			libraries.Install(" ", "6.0", "Acme", "Drive");
			libraries.Install("Drive", "7.0", "Acme", "Other");
			// The method is static, so Invoke is called with a null target.
			MethodInfo mi = typeof(ElreViaProjectLibraryConverter).GetMethod("FindNewestCandidatesForPlaceholder", BindingFlags.Static | BindingFlags.NonPublic);
			Assert.Equal(new[] { "Drive, 2.0 (Demo)", "Drive, 3.10 (Acme)" }, mi.Invoke(null, new object[] { "Drive" }));
		}
	}
}
