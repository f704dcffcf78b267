/*
 * Implements several AES formats. The file methods Encrypt, Encrypt_Old and Decrypt cut or pad the
 * password to 8 chars, whose UTF-16 bytes serve as both key and IV. The byte-array and string
 * pairs key AES through Rfc2898DeriveBytes, either storing a length-prefixed random IV ahead of
 * the ciphertext or deriving the IV too. Encrypt(byte[], string) uses PasswordDeriveBytes instead.
 * The Default wrappers supply claveUsual, and the token methods encrypt UTC time strings with
 * EncriptarDefault and check them by decrypting. The remaining helpers load and save whole files
 * and generate or shift short keys.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Security.Cryptography;
using System.Text;


namespace WelvoRix
{
    public class clsEncriptarAes
    {
		/// <summary>
		/// PasswordSalt is the UTF-8 salt for every Rfc2898DeriveBytes call except the V2 pair.
		/// claveUsual is the password of the Default wrappers and tokens. Changing either makes
		/// data already produced with them undecryptable.
		/// </summary>
		private static string PasswordSalt = "CHANGE_ME_SALT";
		private static string claveUsual = "CHANGE_ME_KEY";

		public static void Encrypt(string _inputFile, string _outputFileEncriptado, string password)
        {
            try
            {
                // Normalizes the password to exactly 8 chars, whose UTF-16 bytes give the 16 bytes
                // AES needs for both a 128-bit key and the IV. Longer input is cut and shorter
                // input is padded with 0, 1, 2 and so on. For example, "abc" becomes "abc01234"
                // and "" becomes "01234567". A null password throws NullReferenceException here.
                if (password.Length > 8)
                {
                    password = password.Substring(0, 8);
                }
				else if (password.Length < 8)
				{
					var _faltan = 8 - password.Length;

					for (int i = 0; i < _faltan; i++)
					{
						password = password + i.ToString();
					}
				}

				// The same 16 bytes are passed as key and IV, so Decrypt must normalize the
				// password identically to read the file.
				var _clave = new UnicodeEncoding().GetBytes(password);
				
				// The output is opened, and truncated if it exists, before the input is read, so
				// the two paths must differ.
				using (FileStream _fswEncriptado = new FileStream(_outputFileEncriptado, FileMode.Create))
                {
                    AesManaged _aesManaged = new AesManaged();

                    // Disposing the CryptoStream writes the final PKCS7-padded block and closes
                    // the file stream, so the file is complete only after this block ends. The
                    // file holds the bare ciphertext with no header.
                    using (
                        CryptoStream _cs = new CryptoStream(_fswEncriptado, _aesManaged.CreateEncryptor(_clave, _clave), CryptoStreamMode.Write))
                    {
						// LoadBytes reads the whole input into memory before any of it is written.
						var _bytesArchivoASer = LoadBytes(_inputFile);
						_cs.Write(_bytesArchivoASer, 0, _bytesArchivoASer.Length);
					}
                }
            }
            catch (Exception ex)
            {
                throw;
            }
        }


        public static void Encrypt(string _inputFile, string _outputFileEncriptado, string password, bool _saveToSameLocationAsPath)
        {
            Encrypt(_inputFile, _outputFileEncriptado, password);
            // Runs only after Encrypt returned, so a failure leaves the input untouched. The input
            // is deleted first because File.Move does not overwrite an existing file.
            if (_saveToSameLocationAsPath)
            {
                File.Delete(_inputFile);
                File.Move(_outputFileEncriptado, _inputFile);
            }
        }

        [Obsolete]
        public static void Encrypt_Old(string _inputFile, string _outputFileEncriptado, string password, bool _saveToSameLocationAsPath)
        {
			if (password.Length > 8)
			{
				password = password.Substring(0, 8);
			}
			else if (password.Length < 8)
			{
				var _faltan = 8 - password.Length;

				for (int i = 0; i < _faltan; i++)
				{
					password = password + i.ToString();
				}
			}

			var _clave = new UnicodeEncoding().GetBytes(password);
			
			var _fswEncriptado = new FileStream(_outputFileEncriptado, FileMode.Create);
            AesManaged _aesManaged = new AesManaged();

            CryptoStream _cs = new CryptoStream(_fswEncriptado, _aesManaged.CreateEncryptor(_clave, _clave), CryptoStreamMode.Write);
            // OpenOrCreate creates an empty input file if none exists, and the output then holds
            // only a single 16-byte padding block.
            FileStream _fswLecturaDeArchivo = new FileStream(_inputFile, FileMode.OpenOrCreate);
            int _tmpLecturaOriginal;

            while ((_tmpLecturaOriginal = _fswLecturaDeArchivo.ReadByte()) != -1)
            {
                _cs.WriteByte((byte)_tmpLecturaOriginal);
            }

            _fswLecturaDeArchivo.Close();
            // Closing the CryptoStream first flushes the final block into the still-open file
            // stream. Copying byte by byte gives the same file as Encrypt.
            _cs.Close();
            _fswEncriptado.Close();

            _cs = null;
            _fswLecturaDeArchivo = null;
            
            if (_saveToSameLocationAsPath)
            {
                File.Delete(_inputFile);
                File.Move(_outputFileEncriptado, _inputFile);
            }
        }

        public static void Decrypt(
            string _inputFileEncriptado, 
            string _tempOutputFilePath, 
            string password, 
            bool _saveToSameLocationAsPath)
        {
			if (password.Length > 8)
			{
				password = password.Substring(0, 8);
			}
			else if (password.Length < 8)
			{
				var _faltan = 8 - password.Length;

				for (int i = 0; i < _faltan; i++)
				{
					password = password + i.ToString();
				}
			}

			var _clave = new UnicodeEncoding().GetBytes(password);

			FileStream _fsw = new FileStream(_tempOutputFilePath, FileMode.Create);
            AesManaged aesManaged = new AesManaged();

            // A decrypting CryptoStream in write mode turns files produced by Encrypt or
            // Encrypt_Old with the same password back into plaintext.
            CryptoStream _cs = new CryptoStream(_fsw, aesManaged.CreateDecryptor(_clave, _clave), CryptoStreamMode.Write);
            FileStream _fswRleeElOriginalEncriptado = new FileStream(_inputFileEncriptado, FileMode.OpenOrCreate);
            int _bitsArchivoEncriptado;
            
            try
            {
                while ((_bitsArchivoEncriptado = _fswRleeElOriginalEncriptado.ReadByte()) != -1)
                {
                    _cs.WriteByte((byte)_bitsArchivoEncriptado);
                }

                // Closing the CryptoStream checks and strips the padding, so a wrong password
                // usually fails here with a CryptographicException. The temp file then keeps the
                // bytes decrypted so far.
                _cs.Close();
                _fswRleeElOriginalEncriptado.Close();
                _fsw.Close();
                _cs = null;
                _fswRleeElOriginalEncriptado = null;
                _fsw = null;
            }
            finally
            {
                // The streams are nulled on success, so these calls only act when the loop or a
                // close threw, releasing the file handles.
                _fswRleeElOriginalEncriptado?.Close();
                _fsw?.Close();
            }

            // Replacement only runs on success; an exception above skips it, so the encrypted
            // original stays.
            if (_saveToSameLocationAsPath)
            {
                File.Delete(_inputFileEncriptado);
                File.Move(_tempOutputFilePath, _inputFileEncriptado);
            }
        }

        public static byte[] EncryptBytesOld(byte[] datos, string password)
        {

            // on utilise un MemoryStream pour lire les données encryptées
            MemoryStream memoryStream = new MemoryStream();

            // génération de la clef à partir du mot de passe
            using (Aes cryptographieSymétrique = new AesManaged())
            {
                Rfc2898DeriveBytes générateur = new Rfc2898DeriveBytes(password, Encoding.UTF8.GetBytes(PasswordSalt));
                // A 16-byte key selects AES-128. The IV is not set here, so AesManaged's own
                // random IV is used and must travel with the data.
                cryptographieSymétrique.Key = générateur.GetBytes(16);

                // ecrire le vecteur d'init dans le MemoryStream
                memoryStream.Write(BitConverter.GetBytes(cryptographieSymétrique.IV.Length), 0, sizeof(int));
                // The output layout is a 4-byte BitConverter IV length, then the IV, then the
                // ciphertext. For example, 5 input bytes give 4 + 16 + 16 = 36 bytes. The random
                // IV makes each call's output different.
                memoryStream.Write(cryptographieSymétrique.IV, 0, cryptographieSymétrique.IV.Length);

                // exporter les données de l'encryptages dans le MemoryStream
                using (var cryptoStream = new CryptoStream(memoryStream, cryptographieSymétrique.CreateEncryptor(), CryptoStreamMode.Write))
                {
                    cryptoStream.Write(datos, 0, datos.Length);
                    cryptoStream.FlushFinalBlock();
                }
            }
            // MemoryStream.ToArray still works after the CryptoStream's disposal has closed the
            // stream.
            return memoryStream.ToArray();
        }

        public static byte[] DecryptBytesOld(byte[] datos, string password)
        {
            byte[] débrouillé = null;

            // recuperer les donées à decrypter dans un MemoryStream
            MemoryStream cryptedStream = new MemoryStream(datos);

            using (MemoryStream msDecrypt = new MemoryStream())
            {

                // générer la clef et le vecteur d'init
                using (Aes cryptographieSymétrique = new AesManaged())
                {
                    Rfc2898DeriveBytes générateur = new Rfc2898DeriveBytes(password, Encoding.UTF8.GetBytes(PasswordSalt));
                    cryptographieSymétrique.Key = générateur.GetBytes(16);
                    // ReadByteArray consumes the length prefix and IV, leaving the stream
                    // positioned at the ciphertext for the loop below.
                    cryptographieSymétrique.IV = ReadByteArray(cryptedStream);

                    // decrypter le tout et écrire dans le MemoryStream
                    using (var outStream = new CryptoStream(msDecrypt, cryptographieSymétrique.CreateDecryptor(), CryptoStreamMode.Write))
                    {
                        int data;
                        while ((data = cryptedStream.ReadByte()) != -1)
                        {
                            outStream.WriteByte((byte)data);
                        }
                    }
                    // Read after the CryptoStream's disposal, which writes the last, unpadded
                    // block into msDecrypt.
                    débrouillé = msDecrypt.ToArray();
                }
            }
            return débrouillé;
        }

        /// <summary>
        /// 2° Metodo 
        /// </summary>
        public static byte[] EncryptBytes(byte[] datos, string password)
        {
            // on utilise un MemoryStream pour lire les données encryptées
            MemoryStream memoryStream = new MemoryStream();

            // génération de la clef et du vecteur d'init à partir du mot de passe
            using (Aes cryptographieSymétrique = new AesManaged())
            {
                Rfc2898DeriveBytes générateur = new Rfc2898DeriveBytes(password, Encoding.UTF8.GetBytes(PasswordSalt));
                // AesManaged defaults to a 256-bit key and a 128-bit block, so 32 key bytes are
                // drawn and the next 16 become the IV. DecryptBytes must draw in the same order
                // and sizes.
                cryptographieSymétrique.Key = générateur.GetBytes(cryptographieSymétrique.KeySize / 8);
                cryptographieSymétrique.IV = générateur.GetBytes(cryptographieSymétrique.BlockSize / 8);

                // No IV is stored, so the output is the bare ciphertext, and the same data and
                // password always give the same bytes. The length rounds up to the next multiple
                // of 16: 20 bytes give 32, and 16 also give 32.
                using (CryptoStream cs = new CryptoStream(memoryStream,
                  cryptographieSymétrique.CreateEncryptor(),
                  CryptoStreamMode.Write))
                {
                    cs.Write(datos, 0, datos.Length);
                }
            }
            return memoryStream.ToArray();
        }

        public static byte[] DecryptBytes( byte[] datos, string password)
        {
            byte[] débrouillé = null;

            using (MemoryStream msDecrypt = new MemoryStream())
            {
                // générer la clef et le vecteur d'init
                using (Aes cryptographieSymétrique = new AesManaged())
                {
                    Rfc2898DeriveBytes générateur = new Rfc2898DeriveBytes(password, Encoding.UTF8.GetBytes(PasswordSalt));
                    cryptographieSymétrique.Key = générateur.GetBytes(cryptographieSymétrique.KeySize / 8);
                    cryptographieSymétrique.IV = générateur.GetBytes(cryptographieSymétrique.BlockSize / 8);

                    using (CryptoStream outStream = new CryptoStream(msDecrypt,
                        cryptographieSymétrique.CreateDecryptor(),
                        CryptoStreamMode.Write))
                    {
                        // The final block is checked and unpadded when this CryptoStream is
                        // disposed, which is where a wrong password usually throws
                        // CryptographicException.
                        outStream.Write(datos, 0, datos.Length);
                    }
                }
                débrouillé = msDecrypt.ToArray();
            }
            return débrouillé;
        }
        
        
        public static byte[] Encrypt(byte[] input, string password)
        {
            // PasswordDeriveBytes with its own fixed salt derives a different key and IV than
            // Rfc2898DeriveBytes, so DecryptBytes cannot read this output. This overload is chosen
            // for a byte[] argument and the string overload for a string.
            PasswordDeriveBytes générateur = new PasswordDeriveBytes(password, new byte[] { 0x01, 0x02, 0x03, 0x04, 0x05, 0x06, 0x07, 0x08, 0x09, 0x0A });
            MemoryStream memoryStream = new MemoryStream();
            Aes cryptographieSymétrique = new AesManaged();
            cryptographieSymétrique.Key = générateur.GetBytes(cryptographieSymétrique.KeySize / 8);
            cryptographieSymétrique.IV = générateur.GetBytes(cryptographieSymétrique.BlockSize / 8);

            CryptoStream cs = new CryptoStream(memoryStream, cryptographieSymétrique.CreateEncryptor(), CryptoStreamMode.Write);
            cs.Write(input, 0, input.Length);
            // Close writes the final padded block into memoryStream before ToArray.
            cs.Close();

            return memoryStream.ToArray();
        }

        public static byte[] DecryptBytesDefault( byte[] data)
        {
            // Reads data written by EncryptBytesDefault, or by EncryptBytes with claveUsual.
            return DecryptBytes(data,claveUsual);
        }

        public static byte[] EncryptBytesDefault(byte[] data)
        {
            return EncryptBytes(data, claveUsual);
        }
        
        public static string EncriptarDefault(string data)
        {
            // Same as Encrypt(string, string) with claveUsual; the token methods rely on this
            // pair.
            return Encrypt(data, claveUsual);
        }

        public static string DeEncriptarDefault(string data)
        {
            return Decrypt(data, claveUsual);
        }



        public static string CrearLlaveAleatoria(int Tamano)
        {
            string _result = "";

            for (int i = 1; i <= Tamano; i++)
            {
                // GetInt32 excludes its upper bound, so each char has a code from 60 to 124, drawn
                // from the cryptographic generator. A size of 0 or less returns an empty string.
                var _valor = RandomNumberGenerator.GetInt32(60, 125);
                var _char = (char)_valor;
                var _letra = _char.ToString();
                _result = _result + _letra;
            }
            return _result;
        }

        public static string ConvertLLaveToDummy(string llave)
        {

            List<int> Listararray = new List<int>();

            for (int i = 0; i < llave.Length; i++)
            {
                var letra = llave[i];
                var intValue = (int)letra;

                Listararray.Add(intValue);
            }

            List<char> nuevacontraseña = new List<char>();
            string Contraseñanueva = string.Empty;

            // Only the first 8 chars are used, shifted by +1, +2, +3, +4, +1, +2, +3, +4. Fewer
            // than 8 chars throw ArgumentOutOfRangeException, and extra chars are dropped. For
            // example, "AAAAAAAA" becomes "BCDEBCDE".
            nuevacontraseña.Add((char)(Listararray[0] + 1));
            nuevacontraseña.Add((char)(Listararray[1] + 2));
            nuevacontraseña.Add((char)(Listararray[2] + 3));
            nuevacontraseña.Add((char)(Listararray[3] + 4));
            nuevacontraseña.Add((char)(Listararray[4] + 1));
            nuevacontraseña.Add((char)(Listararray[5] + 2));
            nuevacontraseña.Add((char)(Listararray[6] + 3));
            nuevacontraseña.Add((char)(Listararray[7] + 4));


            foreach (var item in nuevacontraseña)
            {
                Contraseñanueva = Contraseñanueva + item.ToString();
            }

            return Contraseñanueva;
        }

        public static string ConvertDummyToKey(string llave)
        {

            List<int> Listararray = new List<int>();

            for (int i = 0; i < llave.Length; i++)
            {
                var letra = llave[i];
                var intValue = (int)letra;

                Listararray.Add(intValue);
            }

            List<char> nuevacontraseña = new List<char>();
            string Contraseñanueva = string.Empty;

            // Subtracts the offsets ConvertLLaveToDummy added, so
            // ConvertDummyToKey(ConvertLLaveToDummy(k)) returns the first 8 chars of k; for
            // example, "BCDEBCDE" goes back to "AAAAAAAA".
            nuevacontraseña.Add((char)(Listararray[0] - 1));
            nuevacontraseña.Add((char)(Listararray[1] - 2));
            nuevacontraseña.Add((char)(Listararray[2] - 3));
            nuevacontraseña.Add((char)(Listararray[3] - 4));
            nuevacontraseña.Add((char)(Listararray[4] - 1));
            nuevacontraseña.Add((char)(Listararray[5] - 2));
            nuevacontraseña.Add((char)(Listararray[6] - 3));
            nuevacontraseña.Add((char)(Listararray[7] - 4));


            foreach (var item in nuevacontraseña)
            {
                Contraseñanueva = Contraseñanueva + item.ToString();
            }

            return Contraseñanueva;
        }

        public static string GuardarBytesAArchivo(byte[] Datos, string Archivo, string Directorio,
        bool Encriptar, string Pass)
        {
            // Errors are returned, not thrown. The result is "OK" on success or else the exception
            // message, including failures from encryption or a bad path, so callers must compare
            // against "OK".
            try
            {


                string RutaAEscribir = Path.Combine(Directorio, Archivo);

                if (Encriptar)
                {
                    Datos = EncryptBytes(Datos, Pass);
                }

                // FileMode.Create replaces an existing file of the same name. Encrypted data uses
                // the EncryptBytes format, which LoadBytesFromArchivo reads back with the same
                // Pass.
                using (FileStream stream = new FileStream(RutaAEscribir, FileMode.Create))
                {
                    stream.Write(Datos, 0, Datos.Length);
                    stream.Flush();
                }

                return "OK";
            }
            catch (Exception ex)
            {
                return ex.Message;
            }
        }
        public static byte[] LoadBytesFromArchivo(string Archivo, string Directorio,
        bool EstaEncriptado, string Pass)
        {
            string ArchivoyDir = Path.Combine(Directorio, Archivo);

            using (FileStream stream = new FileStream(
                ArchivoyDir, FileMode.Open, FileAccess.Read))
            {
                byte[] bytes = new byte[stream.Length];

                int BytesPorLeer = (int)stream.Length;
                int BytesPorConcatenar = 0;

                // Read may return fewer bytes than asked, so the offset advances until the file's
                // length is read. A return of 0 ends the loop early if the file shrank, leaving
                // the rest of the array zero.
                while (BytesPorLeer > 0)
                {
                    int BytesLeidos = stream.Read(bytes, BytesPorConcatenar, BytesPorLeer);

                    if (BytesLeidos == 0)
                        break;

                    BytesPorConcatenar += BytesLeidos;
                    BytesPorLeer -= BytesLeidos;
                }

                BytesPorLeer = bytes.Length;

                if (EstaEncriptado)
                {
                    // The file must have been written by GuardarBytesAArchivo with Encriptar set
                    // and the same Pass. Unlike there, errors here are thrown rather than
                    // returned.
                    return DecryptBytes(bytes, Pass);
                }

                return bytes;
            }
        }

        /// <summary>
        ///  Esta funcion crea un Token Valido solo para el minuto en el que se solicitó
        /// </summary>
        public static string CrearToken()
        {
            var _date = DateTime.Now;
            _date = _date.ToUniversalTime();

            // Hour and minute in UTC are joined without padding, so 09:05 gives "95" and 13:45
            // gives "1345".
            var _Hoy = _date.Hour.ToString();

            _date = DateTime.Now;
            _date = _date.ToUniversalTime();

            _Hoy = _Hoy + _date.Minute.ToString();


            // EncriptarDefault uses a random IV, so two tokens from the same minute differ as
            // text, and ValToken must decrypt rather than compare strings.
            return EncriptarDefault(_Hoy);
        }

        public static bool ValToken(string Token)
        {
            try
            {
                // Only CryptographicException becomes false. Text that is not Base64 throws
                // FormatException, and data too short for the header throws the SystemException
                // from ReadByteArray.
                Token = DeEncriptarDefault(Token);
            }
            catch (CryptographicException)
            {
                // Un token cifrado con otra clave no es válido.
                return false;
            }
            var _TokenActual = "";
            var _date = DateTime.Now;
            _date = _date.ToUniversalTime();

            var _Hoy = _date.Hour.ToString();

            _date = DateTime.Now;
            _date = _date.ToUniversalTime();

            _TokenActual = _Hoy + _date.Minute.ToString();

            if (Token == _TokenActual)
                return true;

            // The previous minute is also accepted, with the hour taken from the shifted time. For
            // example, a token from 10:59 ("1059") still passes at 11:00, when the current value
            // is "110".
            _date = DateTime.Now;
            _date = _date.ToUniversalTime();
            _date = _date.AddMinutes(-1);

            _Hoy = _date.Hour.ToString();

            _date = DateTime.Now;
            _date = _date.ToUniversalTime();
            _date = _date.AddMinutes(-1);

            _TokenActual = _Hoy + _date.Minute.ToString();

            if (Token == _TokenActual)
                return true;

            return false;
        }

        public static string CrearToken2()
        {
            var _date = DateTime.Now;
            _date = _date.ToUniversalTime();

            // The day of year is padded to three digits, so 1 February gives "032". ValToken2
            // accepts it only on the same UTC day, with no grace period.
            var _Hoy = _date.DayOfYear.ToString("000");
            return EncriptarDefault(_Hoy);
        }

        public static bool ValToken2(string Token)
        {
            try
            {
                Token = DeEncriptarDefault(Token);
            }
            catch (CryptographicException)
            {
                // Un token cifrado con otra clave no es válido.
                return false;
            }
            var _TokenActual = "";
            var _date = DateTime.Now;
            _date = _date.ToUniversalTime();

            _TokenActual = _date.DayOfYear.ToString("000");

            return Token == _TokenActual;
        }
        public static string Encrypt(string data, string password)
        {
            using (MemoryStream msEncrypt = new MemoryStream())
            {
                using (Aes cryptographieSymétrique = new AesManaged())
                {
                    // generération de la clef à partir du mot de passe
                    Rfc2898DeriveBytes générateur = new Rfc2898DeriveBytes(password, Encoding.UTF8.GetBytes(PasswordSalt));
                    // A 16-byte key means AES-128. The IV is AesManaged's random one, written
                    // ahead of the ciphertext so Decrypt can read it back.
                    cryptographieSymétrique.Key = générateur.GetBytes(16);

                    // ecrire le vecteur d'init dans le MemoryStream
                    msEncrypt.Write(BitConverter.GetBytes(cryptographieSymétrique.IV.Length), 0, sizeof(int));
                    msEncrypt.Write(cryptographieSymétrique.IV, 0, cryptographieSymétrique.IV.Length);

                    //exporter les données de l'encryptages dans le MemoryStream
                    using (CryptoStream csEncrypt = new CryptoStream(msEncrypt, cryptographieSymétrique.CreateEncryptor(), CryptoStreamMode.Write))
                    {
                        // Text is encoded as UTF-16, matching the Encoding.Unicode reader in
                        // Decrypt.
                        byte[] entréeEnByte = Encoding.Unicode.GetBytes(data);
                        csEncrypt.Write(entréeEnByte, 0, entréeEnByte.Length);
                        // FlushFinalBlock puts the padded last block in msEncrypt, because ToArray
                        // runs before the CryptoStream is disposed. For example, "95" is 4 UTF-16
                        // bytes, giving 4 + 16 + 16 = 36 bytes and 48 Base64 chars.
                        csEncrypt.FlushFinalBlock();

                        return Convert.ToBase64String(msEncrypt.ToArray());
                    }
                }
            }
        }

        /// <summary>
        /// Uses the same layout as Encrypt(string, string) but with the caller's salt, so only
        /// DecryptV2 with the same password and SALT reads it.
        /// </summary>
        public static string EncryptV2(string data, string password, string SALT)
        {
            using (MemoryStream msEncrypt = new MemoryStream())
            {
                using (Aes cryptographieSymétrique = new AesManaged())
                {
                    // generération de la clef à partir du mot de passe
                    Rfc2898DeriveBytes générateur = new Rfc2898DeriveBytes(password, Encoding.UTF8.GetBytes(SALT));
                    cryptographieSymétrique.Key = générateur.GetBytes(16);

                    // ecrire le vecteur d'init dans le MemoryStream
                    msEncrypt.Write(BitConverter.GetBytes(cryptographieSymétrique.IV.Length), 0, sizeof(int));
                    msEncrypt.Write(cryptographieSymétrique.IV, 0, cryptographieSymétrique.IV.Length);

                    //exporter les données de l'encryptages dans le MemoryStream
                    using (CryptoStream csEncrypt = new CryptoStream(msEncrypt, cryptographieSymétrique.CreateEncryptor(), CryptoStreamMode.Write))
                    {
                        byte[] entréeEnByte = Encoding.Unicode.GetBytes(data);
                        csEncrypt.Write(entréeEnByte, 0, entréeEnByte.Length);
                        csEncrypt.FlushFinalBlock();
                        return Convert.ToBase64String(msEncrypt.ToArray());
                    }
                }
            }
        }

        public static string Decrypt(string data, string password)
        {
            using (MemoryStream msDécrypt = new MemoryStream(Convert.FromBase64String(data)))
            {
                using (Aes cryptographieSymétrique = new AesManaged())
                {
                    // générer la clef et le vecteur d'init
                    Rfc2898DeriveBytes générateur = new Rfc2898DeriveBytes(password, Encoding.UTF8.GetBytes(PasswordSalt));
                    cryptographieSymétrique.Key = générateur.GetBytes(16);
                    // ReadByteArray consumes the 4-byte length and the IV, so the CryptoStream
                    // starts reading at the ciphertext. Invalid Base64 has already thrown
                    // FormatException above.
                    cryptographieSymétrique.IV = ReadByteArray(msDécrypt);

                    // decrypter le tout et écrire dans le MemoryStream
                    using (CryptoStream csDécrypt = new CryptoStream(msDécrypt, cryptographieSymétrique.CreateDecryptor(), CryptoStreamMode.Read))
                    using (StreamReader srDécrypt = new StreamReader(csDécrypt, System.Text.Encoding.Unicode))
                        try
                        {
                            // The padding is checked when the last block is read, so a wrong
                            // password usually throws CryptographicException here.
                            string CryptEncrip = srDécrypt.ReadToEnd();
                            srDécrypt.Dispose();
                            csDécrypt.Dispose();
                            return CryptEncrip;
                        }
                        catch (Exception ex)
                        {
                            throw;
                        }
                }
            }
        }

        public static string DecryptV2(string data, string password, string SALT)
        {
            using (MemoryStream msDécrypt = new MemoryStream(Convert.FromBase64String(data)))
            {
                using (Aes cryptographieSymétrique = new AesManaged())
                {
                    // générer la clef et le vecteur d'init
                    Rfc2898DeriveBytes générateur = new Rfc2898DeriveBytes(password, Encoding.UTF8.GetBytes(SALT));
                    cryptographieSymétrique.Key = générateur.GetBytes(16);
                    // Must use the same SALT given to EncryptV2; PasswordSalt plays no part here.
                    cryptographieSymétrique.IV = ReadByteArray(msDécrypt);

                    // decrypter le tout et écrire dans le MemoryStream
                    using (CryptoStream csDécrypt = new CryptoStream(msDécrypt, cryptographieSymétrique.CreateDecryptor(), CryptoStreamMode.Read))
                    using (StreamReader srDécrypt = new StreamReader(csDécrypt, System.Text.Encoding.Unicode))
                        try
                        {
                            string CryptEncrip = srDécrypt.ReadToEnd();
                            srDécrypt.Dispose();
                            csDécrypt.Dispose();
                            return CryptEncrip;
                        }
                        catch (Exception ex)
                        {
                            throw;
                        }
                }
            }
        }
        private static byte[] ReadByteArray(Stream s)
        {
            byte[] rawLength = new byte[sizeof(int)];
            // Reads a 4-byte BitConverter length, then that many bytes. A short read of either
            // part throws SystemException, and a negative length makes the array allocation throw
            // OverflowException.
            if (s.Read(rawLength, 0, rawLength.Length) != rawLength.Length)
            {
                throw new SystemException("Stream did not contain properly formatted byte array");
            }
            byte[] buffer = new byte[BitConverter.ToInt32(rawLength, 0)];
            if (s.Read(buffer, 0, buffer.Length) != buffer.Length)
            {
                throw new SystemException("Did not read byte array properly");
            }
            return buffer;
        }


        public static bool SaveBytes(string strFile, byte[] data)
        {
            try
            {
                // CreateNew refuses to overwrite. An existing file, like any other error, makes
                // the method return false instead of throwing.
                using (var stream = new FileStream(strFile, FileMode.CreateNew, FileAccess.Write))
                {
                    stream.Write(data, 0, data.Length);
                }
                return true;
            }
            catch (Exception)
            {
                return false;
            }
        }

        public static byte[] LoadBytes(string strFile)
        {
            byte[] buffer;
            //using-statement will close the stream at the end
            using (FileStream stream = new FileStream(strFile, FileMode.Open, FileAccess.Read))
            {
                // The length is taken once up front, and the loop stops when Read returns 0, so a
                // file that shrank leaves trailing zeros in the buffer.
                int length = (int)stream.Length;  // get file length
                buffer = new byte[length];       // create buffer
                int count = 0;                  // actual number of bytes read
                int sum = 0;                   // total number of bytes read

                // read until Read method returns 0 (end of the stream has been reached)
                while ((count = stream.Read(buffer, sum, length - sum)) > 0)
                    sum += count;
            }
            return buffer;
        }
    }
}
