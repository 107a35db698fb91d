/*
 * Checks the DataTable AES extensions, which encrypt and decrypt cell text row by row, using an IV
 * that is stored in a named column added to the table. Each test builds a fresh two-row table from
 * People and runs an encrypt call. It checks the encrypted cells, then decrypts with the same IV
 * column name and key and compares the result with the plain values. The Ignore and Only variants
 * narrow which columns are touched. An unknown column name must fail before the input table is
 * changed.
 */
using System.Data;
using System.Security.Cryptography;
using CORE.Encryption.Extensions;
using Xunit;

namespace CORE.Tests;

public class AESDataTableTests
{
    private const string Key = "table key";

    private static DataTable People()
    {
        var table = new DataTable();
        table.Columns.Add("Name");
        table.Columns.Add("Email");
        table.Rows.Add("Ann", "ann@example.org");
        table.Rows.Add("Bob", "bob@example.org");
        return table;
    }

    [Fact]
    public void EncryptThenDecryptGivesTheTableBack()
    {
        // Runs the round trip twice, once with a text key and once with 32 random bytes, so both
        // key forms the extensions accept are exercised.
        foreach (var key in new object[] { Key, RandomNumberGenerator.GetBytes(32) })
        {
            var encrypted = People().AESEncrypt("IV", key);
            Assert.True(encrypted.Columns.Contains("IV"));
            // The two rows get different IV values, so each row is encrypted with its own IV.
            Assert.NotEqual(encrypted.Rows[0]["IV"], encrypted.Rows[1]["IV"]);
            Assert.NotEqual("Ann", encrypted.Rows[0]["Name"]);
            Assert.NotEqual("ann@example.org", encrypted.Rows[0]["Email"]);

            // The IV column is named here in lower case, so the round trip relies on the column
            // being found regardless of case.
            var decrypted = encrypted.AESDecrypt("iv", key);
            Assert.Equal("Ann", decrypted.Rows[0]["Name"]);
            Assert.Equal("bob@example.org", decrypted.Rows[1]["Email"]);
        }
    }

    [Fact]
    public void IgnoreAndOnlyLeaveTheirColumnsAlone()
    {
        // The two pairs reach the same split from opposite sides: ignoring Name and encrypting
        // only Email both leave Name in clear text and encrypt Email, so one set of assertions
        // serves both.
        var cases = new (Func<DataTable, DataTable> encrypt, Func<DataTable, DataTable> decrypt)[]
        {
            (t => t.AESEncryptIgnore("IV", Key, "Name"), t => t.AESDecryptIgnore("IV", Key, "Name")),
            (t => t.AESEncryptOnly("IV", Key, "Email"), t => t.AESDecryptOnly("IV", Key, "Email"))
        };
        foreach (var (encrypt, decrypt) in cases)
        {
            var encrypted = encrypt(People());
            Assert.Equal("Bob", encrypted.Rows[1]["Name"]);
            Assert.NotEqual("bob@example.org", encrypted.Rows[1]["Email"]);
            var back = decrypt(encrypted);
            Assert.Equal("Bob", back.Rows[1]["Name"]);
            Assert.Equal("bob@example.org", back.Rows[1]["Email"]);
        }
    }

    [Fact]
    public void AnUnknownColumnThrowsAndLeavesTheInputAlone()
    {
        var table = People();
        // A column that does not exist must throw for both variants. Afterwards the table must
        // still lack the IV column, so nothing was added before the check failed.
        Assert.Throws<ArgumentException>(() => table.AESEncryptIgnore("IV", Key, "Phone"));
        Assert.Throws<ArgumentException>(() => table.AESEncryptOnly("IV", Key, "Phone"));
        Assert.False(table.Columns.Contains("IV"));

        var encrypted = table.AESEncrypt("IV", Key);
        Assert.Throws<ArgumentException>(() => encrypted.AESDecryptIgnore("IV", Key, "Phone"));
        Assert.Throws<ArgumentException>(() => encrypted.AESDecryptOnly("IV", Key, "Phone"));
    }

    [Fact]
    public void BlankCellsAreNotEncrypted()
    {
        var table = People();
        // A whitespace-only cell and a DBNull cell are expected to come through encryption and
        // decryption unchanged.
        table.Rows.Add("Cy", "  ");
        table.Rows.Add(DBNull.Value, "cy@example.org");

        var encrypted = table.AESEncrypt("IV", Key);
        Assert.Equal("  ", encrypted.Rows[2]["Email"]);
        Assert.Equal(DBNull.Value, encrypted.Rows[3]["Name"]);
        var decrypted = encrypted.AESDecrypt("IV", Key);
        Assert.Equal("  ", decrypted.Rows[2]["Email"]);
        Assert.Equal("cy@example.org", decrypted.Rows[3]["Email"]);
    }

    [Fact]
    public void AWrongKeyDoesNotGiveTheTextBack()
    {
        var encrypted = People().AESEncrypt("IV", Key);
        // A wrong key may either throw CryptographicException or yield different text; the catch
        // accepts the first outcome and the assertion covers the second.
        try
        {
            Assert.NotEqual("ann@example.org", encrypted.AESDecrypt("IV", "another key").Rows[0]["Email"]);
        }
        catch (CryptographicException)
        {
        }
    }
}
