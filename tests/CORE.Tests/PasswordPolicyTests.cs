/*
 * Checks ValidatePasswordPolicy, which returns one message for each broken rule and none for a
 * valid password. StrictPolicy sets length bounds and per-class minimums, while the other tests
 * use a mask or turn checking off.
 */
using Xunit;

namespace CORE.Tests;

public class PasswordPolicyTests
{
    private static PasswordPolicyInfo StrictPolicy() => new PasswordPolicyInfo
    {
        MinPasswordLength = 8,
        MaxPasswordLength = 12,
        MinNumericCharacters = 2,
        MinAlphaCharacters = 3,
        MinLowerCaseCharacters = 1,
        MinUpperCaseCharacters = 1,
        MinSpecialCharacters = 1
    };

    [Fact]
    public void AGoodPasswordPassesEveryRule()
    {
        // Nine characters with two digits, six letters, both cases and one special character meet
        // every StrictPolicy rule.
        Assert.Empty(StrictPolicy().ValidatePasswordPolicy("Abc12!xyz"));
    }

    [Fact]
    public void EachBrokenRuleGivesItsMessage()
    {
        // The string has lower-case letters, so only the minimum length, digit, alpha, upper-case
        // and special-character rules fail, giving five messages.
        var shortOne = StrictPolicy().ValidatePasswordPolicy("ab").ToList();
        Assert.Equal(5, shortOne.Count);
        Assert.Contains("Password must contain at least 8 characters", shortOne);
        Assert.Contains("Password must contain at least 2 numeric characters", shortOne);
        Assert.Contains("Password must contain at least 3 alpha characters", shortOne);
        Assert.Contains("Password must contain at least 1 upper case characters", shortOne);
        Assert.Contains("Password must contain at least 1 special characters", shortOne);

        // Thirteen characters break the maximum, and none of them is lower case; the two messages
        // come in this order.
        var longOne = StrictPolicy().ValidatePasswordPolicy("ABCDEFGHIJ12!").ToList();
        Assert.Equal(new[] { "Password must contain at most 12 characters", "Password must contain at least 1 lower case characters" }, longOne);
    }

    [Fact]
    public void TheMaskIsMatchedCharacterByCharacter()
    {
        var policy = new PasswordPolicyInfo { PasswordMask = "AA0X0S" };
        // Each mask position is checked against the character at that position. The second string
        // fails at its second character, a digit where the passing string had a letter.
        Assert.Empty(policy.ValidatePasswordPolicy("ab1Z2!"));
        var errors = policy.ValidatePasswordPolicy("a1b2c!").ToList();
        Assert.Single(errors);
        Assert.StartsWith("Password does not matches mask: AA0X0S!", errors[0]);
    }

    [Fact]
    public void NoRuleAppliesWhenRestrictPasswordIsOff()
    {
        var policy = StrictPolicy();
        policy.PasswordMask = "000";
        // With RestrictPassword off, no rule applies, not even the mask. StrictPolicy never sets
        // RestrictPassword, yet its rules apply, so checking is on by default.
        policy.RestrictPassword = false;
        Assert.Empty(policy.ValidatePasswordPolicy("a"));
    }
}
