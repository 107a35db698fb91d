/*
 * Encrypts and decrypts the cell values of a DataTable with AES, keeping one initialization vector
 * per row in a named column. Each method copies the input into a new table whose columns are added
 * by name only. It then walks every row and cell, transforming non-null, non-blank values and
 * copying the rest unchanged. The Ignore variants skip the listed columns, and the Only variants
 * touch just those columns. Encryption writes a fresh IV into each row, and decryption reads it
 * back from that same row, so a table must be decrypted with the IV column name and key it was
 * encrypted with.
 */
using System;
using System.Data;
using System.Linq;

namespace CORE.Encryption.Extensions
{
    public static class AESDataTableExtensions
    {
        /// <summary>
        /// Returns the input unchanged when it is null, has no rows or lacks the IV column.
        /// Otherwise it returns a new table and never modifies the input. For example, a row whose
        /// Email holds ciphertext comes back with Email decrypted under key and that row's IV, and
        /// the IV cell is copied as is.
        /// </summary>
        public static DataTable AESDecrypt(this DataTable data, string ivColumnName, object key)
        {
            if (data != null && data.Rows.Count > 0 && data.Columns.Contains(ivColumnName))
            {
                DataTable item = new DataTable();

                // Columns are added by name alone, so every output column is a string column and
                // the source column types are not carried over.
                foreach (DataColumn col in data.Columns)
                {
                    item.Columns.Add(col.ColumnName);
                }

                foreach (DataRow row in data.Rows)
                {
                    var tempRow = item.NewRow();
                    foreach (DataColumn col in data.Columns)
                    {
                        // The IV column is matched case-insensitively and never decrypted. DBNull
                        // and blank cells are copied as is, because the encrypt methods leave them
                        // unencrypted too.
                        if (col.ColumnName.ToLower() != ivColumnName.ToLower() && row[col] != DBNull.Value && !string.IsNullOrWhiteSpace(row[col].ToString()))
                        {
                            // Each cell is decrypted with the IV stored in its own row, so rows
                            // cannot share or swap IVs.
                            tempRow[col.ColumnName] = AES.DecryptToType<string>(row[col], key, row[ivColumnName]);
                        }
                        else
                        {
                            tempRow[col.ColumnName] = row[col];
                        }
                    }
                    item.Rows.Add(tempRow);
                }

                return item;
            }
            else
                return data;
        }

        /// <summary>
        /// Works like AESDecrypt but leaves the named columns as they are. Every name in
        /// ignoreColumns must exist in data, or an ArgumentException is thrown before any row is
        /// read.
        /// </summary>
        public static DataTable AESDecryptIgnore(this DataTable data, string ivColumnName, object key, params string[] ignoreColumns)
        {
            if (data != null && data.Rows.Count > 0 && data.Columns.Contains(ivColumnName))
            {
                foreach (string column in ignoreColumns)
                {
                    if (!data.Columns.Contains(column))
                    {
                        throw new ArgumentException("A column in the ignoreColumns does not exist in the supplied DataTable.");
                    }
                }

                DataTable item = new DataTable();

                foreach (DataColumn col in data.Columns)
                {
                    item.Columns.Add(col.ColumnName);
                }

                foreach (DataRow row in data.Rows)
                {
                    var tempRow = item.NewRow();
                    foreach (DataColumn col in data.Columns)
                    {
                        // A cell is decrypted only when it is outside the IV column, non-blank and
                        // not listed in ignoreColumns. The list match uses exact string equality,
                        // unlike the case-insensitive IV comparison.
                        if (col.ColumnName.ToLower() != ivColumnName.ToLower() && row[col] != DBNull.Value && !string.IsNullOrWhiteSpace(row[col].ToString()) && (ignoreColumns == null || ignoreColumns.Length == 0 || !ignoreColumns.Contains(col.ColumnName)))
                        {
                            tempRow[col.ColumnName] = AES.DecryptToType<string>(row[col], key, row[ivColumnName]);
                        }
                        else
                        {
                            tempRow[col.ColumnName] = row[col];
                        }
                    }
                    item.Rows.Add(tempRow);
                }

                return item;

            }
            else
                return data;
        }

        /// <summary>
        /// Decrypts only the listed columns and copies every other column unchanged.
        /// </summary>
        public static DataTable AESDecryptOnly(this DataTable data, string ivColumnName, object key, params string[] onlyColumns)
        {
            // With null or empty onlyColumns the input is returned as is, so nothing is decrypted
            // rather than everything.
            if (data != null && data.Rows.Count > 0 && data.Columns.Contains(ivColumnName) && onlyColumns != null && onlyColumns.Length > 0)
            {
                foreach (string column in onlyColumns)
                {
                    if (!data.Columns.Contains(column))
                    {
                        throw new ArgumentException("A column in the onlyColumns does not exist in the supplied DataTable.");
                    }
                }

                DataTable item = new DataTable();

                foreach (DataColumn col in data.Columns)
                {
                    item.Columns.Add(col.ColumnName);
                }

                foreach (DataRow row in data.Rows)
                {
                    var tempRow = item.NewRow();
                    foreach (DataColumn col in data.Columns)
                    {
                        if (col.ColumnName.ToLower() != ivColumnName.ToLower() && row[col] != DBNull.Value && !string.IsNullOrWhiteSpace(row[col].ToString()) && onlyColumns.Contains(col.ColumnName))
                        {
                            tempRow[col.ColumnName] = AES.DecryptToType<string>(row[col], key, row[ivColumnName]);
                        }
                        else
                        {
                            tempRow[col.ColumnName] = row[col];
                        }
                    }
                    item.Rows.Add(tempRow);
                }

                return item;

            }
            else
                return data;
        }




        /// <summary>
        /// Returns a new table with every non-blank cell encrypted under a fresh per-row IV. When
        /// the IV column is missing, it is added to the caller's own table before copying, so the
        /// input gains an empty IV column. An empty table is returned unchanged, without one.
        /// Example: columns Name and Email with two rows give an output with Name, Email and IV,
        /// where each row holds its own IV and ciphertext in Name and Email.
        /// </summary>
        public static DataTable AESEncrypt (this DataTable data, string ivColumnName, object key )
        {
            if (data != null && data.Rows.Count > 0)
            {
                if (!data.Columns.Contains(ivColumnName))
                {
                    data.Columns.Add(ivColumnName);
                }

                DataTable item = new DataTable();

                foreach (DataColumn col in data.Columns)
                {
                    item.Columns.Add(col.ColumnName);
                }

                foreach (DataRow row in data.Rows)
                {

                    // A new IV is created for every row, so equal plain values in different rows
                    // give different ciphertext.
                    string iv = AES.CreateStringIV();

                    var tempRow = item.NewRow();
                    foreach (DataColumn col in data.Columns)
                    {

                        // The IV column always receives the new IV, overwriting any value the
                        // input row held there, and is never encrypted itself.
                        if (col.ColumnName.ToLower() == ivColumnName.ToLower())
                        {
                            tempRow[col.ColumnName] = iv;
                        }
                        else
                        {
                            // DBNull and blank cells stay unencrypted. Other values are turned
                            // into text with ToString before encryption, so they decrypt back as
                            // strings.
                            if (row[col] != DBNull.Value && !string.IsNullOrWhiteSpace(row[col].ToString()))
                            {
                                tempRow[col.ColumnName] = AES.EncryptToString(row[col].ToString(), key, iv); 
                            }
                            else
                            {
                                tempRow[col.ColumnName] = row[col];
                            }
                        }
                    }
                    item.Rows.Add(tempRow);
                }

                return item; 
            }
            else
                return data; 
        }

        /// <summary>
        /// Encrypts every column except the listed ones. The existence check runs before the IV
        /// column is added, so an unknown name throws ArgumentException and leaves the input table
        /// unmodified.
        /// </summary>
        public static DataTable AESEncryptIgnore(this DataTable data, string ivColumnName, object key, params string[] ignoreColumns)
        {
            if (data != null && data.Rows.Count > 0 )
            {
                foreach(string column in ignoreColumns)
                {
                    if (!data.Columns.Contains(column))
                    {
                        throw new ArgumentException("A column in the ignoreColumns does not exist in the supplied DataTable."); 
                    }
                }

                if (!data.Columns.Contains(ivColumnName))
                {
                    data.Columns.Add(ivColumnName);
                }

                DataTable item = new DataTable();

                foreach (DataColumn col in data.Columns)
                {
                    item.Columns.Add(col.ColumnName);
                }

                foreach (DataRow row in data.Rows)
                {

                    string iv = AES.CreateStringIV();

                    var tempRow = item.NewRow();
                    foreach (DataColumn col in data.Columns)
                    {

                        if (col.ColumnName.ToLower() == ivColumnName.ToLower())
                        {
                            tempRow[col.ColumnName] = iv;
                        }
                        else
                        {
                            if (row[col] != DBNull.Value && !string.IsNullOrWhiteSpace(row[col].ToString()) && (ignoreColumns == null || ignoreColumns.Length == 0 || !ignoreColumns.Contains(col.ColumnName)))
                            {
                                tempRow[col.ColumnName] = AES.EncryptToString(row[col].ToString(), key, iv);
                            }
                            else
                            {
                                tempRow[col.ColumnName] = row[col];
                            }
                        }
                    }
                    item.Rows.Add(tempRow);
                }

                return item;
            }
            else
                return data;
        }

        /// <summary>
        /// Encrypts only the listed columns, but the IV column is still added and filled for every
        /// row.
        /// </summary>
        public static DataTable AESEncryptOnly(this DataTable data, string ivColumnName, object key, params string[] onlyColumns)
        {
            // With null or empty onlyColumns the input is returned unchanged: no IV column is
            // added and nothing is encrypted.
            if (data != null && data.Rows.Count > 0 && onlyColumns != null && onlyColumns.Length > 0)
            {

                foreach (string column in onlyColumns)
                {
                    if (!data.Columns.Contains(column))
                    {
                        throw new ArgumentException("A column in the onlyColumns that has been supplied does not exist in the DataTable supplied");
                    }
                }


                if (!data.Columns.Contains(ivColumnName))
                {
                    data.Columns.Add(ivColumnName);
                }

                DataTable item = new DataTable();

                foreach (DataColumn col in data.Columns)
                {
                    item.Columns.Add(col.ColumnName);
                }

                foreach (DataRow row in data.Rows)
                {

                    string iv = AES.CreateStringIV();

                    var tempRow = item.NewRow();
                    foreach (DataColumn col in data.Columns)
                    {

                        if (col.ColumnName.ToLower() == ivColumnName.ToLower())
                        {
                            tempRow[col.ColumnName] = iv;
                        }
                        else
                        {
                            // Listed names are matched against column names with exact string
                            // equality.
                            if (row[col] != DBNull.Value && !string.IsNullOrWhiteSpace(row[col].ToString()) && onlyColumns.Contains(col.ColumnName) == true)
                            {
                                tempRow[col.ColumnName] = AES.EncryptToString(row[col].ToString(), key, iv);
                            }
                            else
                            {
                                tempRow[col.ColumnName] = row[col];
                            }
                        }
                    }
                    item.Rows.Add(tempRow);
                }

                return item;
            }
            else
                return data;
        }


    }
}
