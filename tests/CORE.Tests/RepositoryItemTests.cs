/*
 * Checks the client-key and key handling of repository items and the string encoding of
 * TK5Cryptography, using FacilityInfo with no server.
 */
using CORE.Encryption;
using CORE.Repositories;
using Xunit;

namespace CORE.Tests;

public class RepositoryItemTests
{
    [Fact]
    public void ClientKeysAreAddedReplacedAndRead()
    {
        var item = new FacilityInfo();
        item.UpsertClientKey("LIMS", "100");
        item.UpsertClientKey("Billing", "B-7");
        item.UpsertClientKey("lims", "200");

        // Client names are stored in lower case, a repeated name replaces its value in place, and
        // the entries are joined in this text form.
        Assert.Equal("<lims|200>*<billing|B-7>", item.ClientKey);
        Assert.Equal("200", item.GetClientKey("Lims"));
        // An unknown client name gives an empty string, not null.
        Assert.Equal(string.Empty, item.GetClientKey("shipping"));
        var keys = item.KeysAsDictionary;
        Assert.Equal(2, keys.Count);
        Assert.Equal("B-7", keys["BILLING"]);
    }

    [Fact]
    public void KeyIsUpperCasedAndItsEncodedFormDecodesBack()
    {
        var item = new FacilityInfo { Key = "fid-12ab" };
        Assert.Equal("FID-12AB", item.Key);
        // Setting Key to null stores an empty string, and an empty key encodes to an empty string.
        item.Key = null;
        Assert.Equal(string.Empty, item.Key);
        Assert.Equal(string.Empty, item.KeyEncoded);

        item.Key = "fid-12ab";
        Assert.Equal("FID-12AB", TK5Cryptography.DecodeString(item.KeyEncoded));
    }

    [Fact]
    public void AnEncodedPasswordIsMarkedUrlSafeAndDecodesBack()
    {
        var password = "pä$$ w/rd+?&=!";
        var encoded = TK5Cryptography.EncodeString(password);
        // The encoded form of a password with non-ASCII and URL-reserved characters must use only
        // these characters and contain more than three '!'; it must also decode back exactly.
        Assert.True(encoded.Count(c => c == '!') > 3);
        Assert.Matches("^[A-Za-z0-9_!-]+$", encoded);
        Assert.Equal(password, TK5Cryptography.DecodeString(encoded));
    }
}
