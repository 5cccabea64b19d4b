/*
 * Checks the action codes that AktionscodeUtil creates and verifies, built from a device id, a
 * game id and a password, with a six-character short id, a two-character game part and a
 * four-character checksum, so a code is 12 characters long. Each test creates codes and passes
 * them, unchanged or altered, back through VerifyCode with the same three lengths.
 */
using Xunit;

[Collection("game state")]
public class ActionCodeTests
{
	const string Password = "secret";

	/// <summary>
	/// Uses the same 6, 2 and 4 lengths as every CreateCode call here, so codes created in these
	/// tests line up with the check.
	/// </summary>
	static bool Verify(string code, string password, out string shortId, out string gameId)
	{
		return AktionscodeUtil.VerifyCode(code, password, 6, 2, 4, out shortId, out gameId);
	}

	[Fact]
	public void CreatedCodeVerifiesAndGivesBackItsIds()
	{
		string code = AktionscodeUtil.CreateCode("android-0000000000000001", "10", Password, 6, 2, 4);
		string shortId, gameId;

		Assert.Equal(12, code.Length);
		// The padding shows that spaces around the code are dropped before it is checked.
		Assert.True(Verify("  " + code + " ", Password, out shortId, out gameId));
		Assert.Equal(code.Substring(0, 6), shortId);
		Assert.Equal("10", gameId);
		// A game id of 7710 gives the same code as 10, so the digits ahead of the last two don't
		// change this code.
		Assert.Equal(code, AktionscodeUtil.CreateCode("android-0000000000000001", "7710", Password, 6, 2, 4));
	}

	[Fact]
	public void ChecksumIsReadTheCrockfordWay()
	{
		// a device whose checksum holds a 0 and a 1: they may be typed as o, i or l, in any case
		string code = FindCodeWithChecksum(c => c.Contains("0") && c.Contains("1"));
		string check = code.Substring(8);
		string typed = code.Substring(0, 8) + check.Replace('0', 'o').Replace('1', 'l').ToLower();
		string shortId, gameId;

		Assert.True(Verify(typed, Password, out shortId, out gameId));
		Assert.True(Verify(code.Substring(0, 8) + check.Replace('1', 'I'), Password, out shortId, out gameId));
	}

	[Fact]
	public void ChangedIdsChecksumLengthOrPasswordAreRefused()
	{
		string code = AktionscodeUtil.CreateCode("android-0000000000000001", "10", Password, 6, 2, 4);
		string shortId, gameId;

		// Index 0 lies in the short id, 7 in the game part and 11 at the end of the checksum.
		Assert.False(Verify(Change(code, 0), Password, out shortId, out gameId));
		Assert.False(Verify(Change(code, 7), Password, out shortId, out gameId));
		Assert.False(Verify(Change(code, 11), Password, out shortId, out gameId));
		Assert.False(Verify(code.Substring(1), Password, out shortId, out gameId));
		Assert.False(Verify(code + "A", Password, out shortId, out gameId));
		Assert.False(Verify(code, "other", out shortId, out gameId));
		Assert.False(Verify(null, Password, out shortId, out gameId));
	}

	static string Change(string code, int index)
	{
		// Z, or Y where the character already is Z, so the changed code always differs at that
		// index.
		char c = code[index] == 'Z' ? 'Y' : 'Z';
		return code.Substring(0, index) + c + code.Substring(index + 1);
	}

	static string FindCodeWithChecksum(System.Func<string, bool> wanted)
	{
		// Tries device ids one after another with no upper bound and returns the first code whose
		// four-character checksum satisfies the predicate.
		for (int device = 0; ; device++)
		{
			string code = AktionscodeUtil.CreateCode("android-" + device, "10", Password, 6, 2, 4);
			if (wanted(code.Substring(8)))
			{
				return code;
			}
		}
	}
}
