/*
 * Stores eight connection and program settings in one DES-encrypted file and reads them back.
 * Save_Setting joins the values into a single "Key=value;" line, and EncryptTextToFile encrypts
 * that line with an 8-byte key and IV into the file. load_setting decrypts the first line through
 * DecryptTextFromFile, splits it into key/value pairs with a regular expression and copies each
 * recognised value into its ref argument. Both directions must use identical key and IV bytes, or
 * decryption fails and load_setting returns false.
 */
using System;
using System.IO;
using System.Security.Cryptography;
using System.Text;
using System.Text.RegularExpressions;

namespace Fcalc {
    class Crypt {
        /// <summary>
        /// Values are appended unescaped in a fixed key order. The text can still be split because
        /// load_setting's pattern only ends a value at a ';' that is followed by one of the eight
        /// known keys. Returns false when EncryptTextToFile catches a cryptographic or access
        /// error.
        /// </summary>
        public bool Save_Setting(string Filename, string Hostname, string PortNr, string SQLPath, string SQLUser, string SQLPass, string Id, string load, string lang) {
            StringBuilder sb = new StringBuilder();
            sb.Append("SQLServer=" + Hostname + ";");
            sb.Append("SQLPort=" + PortNr + ";");
            sb.Append("SQLPath=" + SQLPath + ";");
            sb.Append("SQLUser=" + SQLUser + ";");
            sb.Append("SQLPassword=" + SQLPass + ";");
            sb.Append("SQLId=" + Id + ";");
            sb.Append("CPULOAD=" + load + ";");
            sb.Append("LANG=" + lang + ";");
            
            // These bytes must equal the ones in load_setting, since both sides decrypt and
            // encrypt with them; DES takes exactly an 8-byte key and an 8-byte IV.
            byte[] Deskey = new byte[]{0x11,0x22,0x33,0x44,0x55,0x66,0x77,0x88};
            byte[] IV = new byte[]{0x01,0x02,0x03,0x04,0x05,0x06,0x07,0x08};

            return EncryptTextToFile(sb.ToString(),Filename, Deskey, IV);
        }

        /// <summary>
        /// FileMode.Create replaces any existing file content. Only CryptographicException and
        /// UnauthorizedAccessException become false; other errors, such as a missing directory,
        /// propagate to the caller.
        /// </summary>
        public static bool EncryptTextToFile(String Data, String FileName, byte[] Key, byte[] IV) {
            FileStream fStream = null;
            try {
                // Create or open the specified file.
                fStream = File.Open(FileName, FileMode.Create);

                // Create a new DES crypto object.
                DES des = DES.Create();

                // Create a CryptoStream using the FileStream 
                // and the passed key and initialization vector (IV).
                CryptoStream cStream = new CryptoStream(fStream, 
                    des.CreateEncryptor(Key, IV),
                    CryptoStreamMode.Write);

                // Create a StreamWriter using the CryptoStream.
                StreamWriter sWriter = new StreamWriter(cStream);

                // Write the data to the stream 
                // to encrypt it.
                sWriter.WriteLine(Data);

                // Close the streams and
                // close the file.
                sWriter.Close();
                // The writer was closed first so its buffered text reached the CryptoStream, whose
                // close writes the final padded block; the file comes last so that block lands in
                // it.
                cStream.Close();
                fStream.Close();
                return true;
            }
            catch(CryptographicException e) {
                Console.WriteLine("A Cryptographic error occurred: {0}", e.Message);
                return false;
            }
            catch(UnauthorizedAccessException e) {
                Console.WriteLine("A file error occurred: {0}", e.Message);
                return false;
            }
            finally {
                // Runs on every path, including exceptions not caught above, so the file handle is
                // released even then.
                if (fStream != null) fStream.Close();
            }
        }

        /// <summary>
        /// Returns true only when all eight keys were found. Keys that are absent leave the
        /// caller's values in place, and a missing file or undecryptable content leaves every
        /// argument unchanged and returns false.
        /// </summary>
        public bool load_setting(string Filename, ref string Hostname, ref string PortNr, ref string SQLPath, ref string SQLUser, ref string SQLPass, ref string Id, ref string load, ref string lang) {
            // One bit per key, from 0x0001 for SQLServer up to 0x0080 for LANG; all eight set
            // gives 0xFF. A repeated key overwrites the earlier value but adds no new bit, so
            // duplicates cannot make up for a missing key.
            int st = 0;
            if (File.Exists(Filename)) {
                byte[] Deskey = new byte[]{0x11,0x22,0x33,0x44,0x55,0x66,0x77,0x88};
                byte[] IV = new byte[]{0x01,0x02,0x03,0x04,0x05,0x06,0x07,0x08};

                string param = DecryptTextFromFile(Filename,Deskey,IV);
                string[] array = new string[0];
                if (param != null) {
                    // Each value runs to the ';' before the next key, so a value may hold '=' and ';'
                    MatchCollection pairs = Regex.Matches(param, "(\\w+)=(.*?);(?=(SQLServer|SQLPort|SQLPath|SQLUser|SQLPassword|SQLId|CPULOAD|LANG)=|$)");
                    // Keys sit at even indexes and their values at the following odd index, which
                    // the switch reads in pairs.
                    array = new string[pairs.Count * 2];
                    for (int i = 0; i < pairs.Count; i++) {
                        array[2 * i] = pairs[i].Groups[1].Value;
                        array[2 * i + 1] = pairs[i].Groups[2].Value;
                    }
                }
                for (int i=0; i<array.Length-1;i+=2) {
                    // Names outside these eight cases are skipped without setting a bit.
                    switch (array[i]) {
                        case "SQLServer" :
                            Hostname = array[i+1];
                            st |= 0x0001;
                            break;
                        case "SQLPort" :
                            PortNr = array[i+1];
                            st |= 0x0002;
                            break;
                        case "SQLPath" :
                            SQLPath = array[i+1];
                            st |= 0x0004;
                            break;
                        case "SQLUser" :
                            SQLUser = array[i+1];
                            st |= 0x0008;
                            break;
                        case "SQLPassword" :
                            SQLPass = array[i+1];
                            st |= 0x0010;
                            break;
                        case "SQLId" :
                            Id = array[i+1];
                            st |= 0x0020;
                            break;
                        case "CPULOAD" :
                            load = array[i+1];
                            st |= 0x0040;
                            break;
                        case "LANG" :
                            lang = array[i+1];
                            st |= 0x0080;
                            break;
                    }
				}
			}
            return st == 0xFF;
        }

        /// <summary>
        /// Returns only the first decrypted line. That is the whole settings string, because
        /// Save_Setting writes it with one WriteLine and ReadLine drops the newline. Any caught
        /// error gives null. OpenOrCreate makes an empty file when none exists, so load_setting
        /// checks File.Exists before calling.
        /// </summary>
        public static string DecryptTextFromFile(string FileName, byte[]Key, byte[]IV) {
            FileStream fStream = null;
            try {
                // Create or open the specified file.
                fStream = File.Open(FileName, FileMode.OpenOrCreate);

                // Create a new DES crypto object.
                DES des = DES.Create();

                // Create a CryptoStream using the FileStream 
                // and the passed key and initialization vector (IV).
                CryptoStream cStream = new CryptoStream(fStream, des.CreateDecryptor(Key, IV), CryptoStreamMode.Read);

                // Create a StreamReader using the CryptoStream.
                StreamReader sReader = new StreamReader(cStream);

                // Read the data from the stream 
                // to decrypt it.
                string val = sReader.ReadLine();

                // Close the streams and
                // close the file.
                sReader.Close();
                cStream.Close();
                fStream.Close();

                return val;
            }
            catch(CryptographicException e){
                Console.WriteLine("A Cryptographic error occurred: {0}", e.Message);
                return null;
            }
            catch(ArgumentException e){
                // Mono's answer to data of a wrong length
                Console.WriteLine("A Cryptographic error occurred: {0}", e.Message);
                return null;
            }
            catch(UnauthorizedAccessException e) {
                Console.WriteLine("A file error occurred: {0}", e.Message);
                return null;
            }
            finally {
                if (fStream != null) fStream.Close();
            }
        }
    }
}
