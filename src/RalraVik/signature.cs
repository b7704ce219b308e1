/*
 * Integer option sets, where a member with no value takes the previous member's value plus one.
 */
using System.IO;
using Microsoft.Win32;
using System.Web;
namespace RalraVik
{
	enum UnionChoice
	{
		/// <summary>
		/// Starting at 1 gives Catalog 2, Blob 3, Signer 4 and Cert 5.
		/// </summary>
		File = 1,
		Catalog,
		Blob,
		Signer,
		Cert
	}

	enum UiChoice
	{
		All = 1,
		NoUI,
		NoBad,
		NoGood
	}

	enum RevocationCheckFlags
	{
		None = 0,
		WholeChain
	}

	enum StateAction
	{
		Ignore = 0,
		Verify,
		Close,
		AutoCache,
		AutoCacheFlush
	}

	enum TrustProviderFlags
	{
		/// <summary>
		/// Each value is a separate bit, so several can be combined with a bitwise OR after
		/// casting.
		/// </summary>
		UseIE4Trust = 0x00000001,
		NoIE4Chain = 0x00000002,
		NoPolicyUsage = 0x00000004,
		RevocationCheckNone = 0x00000010,
		RevocationCheckEndCert = 0x00000020,
		RevocationCheckChain = 0x00000040,
		RecovationCheckChainExcludeRoot = 0x00000080,
		Safer = 0x00000100,
		HashOnly = 0x00000200,
		UseDefaultOSVerCheck = 0x00000400,
		LifetimeSigning = 0x00000800
	}

	enum UIContext
	{
		Execute = 0,
		Install
	}

	enum AllocMethod
	{
		HGlobal = 0,
		CoTaskMem
	}
}
