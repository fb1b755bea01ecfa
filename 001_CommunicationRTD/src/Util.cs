/*
 * Static helpers with no shared state: digit grouping for numbers and for nine-digit user codes
 * plus the reverse parse, integer bit-mask operations, file and directory I/O that swallows
 * exceptions and reports failure through a false or null result, sprite and texture setup, and
 * password-based Rijndael string encryption. The user-code pair are inverses, and both Rijndael
 * methods depend on GenerateKeyFromPassword deriving the same key and IV from the same password.
 */
using UnityEngine;

using System;
using System.Runtime.InteropServices;
using System.IO;
using System.Security.Cryptography;

public class Util{
    // @@@ Util ###################################################################################
#region Util
    //=============================================================
    // Comma付きの数値に変換して返す

    public static string GetCommnaFormatString(int value)
    {
        // Commas are inserted from the right, and each check counts the commas already added.
        // Example: "1234567" (length 7) gets a comma at 4 to give "1234,567" (length 8, so over
        // 7), then one at 1 to give "1,234,567". A ten-digit value passes all three checks:
        // "1,234,567,890".
        string str = string.Empty + value;
        if (str.Length > 3)
            str = str.Insert(str.Length - 3, ",");
        if (str.Length > 7)
            str = str.Insert(str.Length - 7, ",");
        if (str.Length > 11)
            str = str.Insert(str.Length - 11, ",");

        return str;
    }

    //==============

    public static string GetCommnaFormatString(uint value)
    {
        // Same grouping as the int overload; uint's largest value has ten digits, which the three
        // insertions cover.
        string str = string.Empty + value;
        if (str.Length > 3)
            str = str.Insert(str.Length - 3, ",");
        if (str.Length > 7)
            str = str.Insert(str.Length - 7, ",");
        if (str.Length > 11)
            str = str.Insert(str.Length - 11, ",");

        return str;
    }
#endregion

    // ユーザーID変換
    public static string GetUserCodeString(uint value)
    {
        string str = string.Empty + value;
        // Shorter codes are left-padded with zeros to exactly nine digits by prepending ten zeros
        // and keeping the last nine, e.g. 42 becomes "000000042" and then "000,000,042"; ten-digit
        // values skip the padding.
        if (str.Length < 9) {
            str = "0000000000" + str;
            str = str.Substring(str.Length - 9, 9);
        }

        if (str.Length > 3) {
            str = str.Insert(str.Length - 3, ",");
        }
        if (str.Length > 7) {
            str = str.Insert(str.Length - 7, ",");
        }
        if (str.Length > 11) {
            str = str.Insert(str.Length - 11, ",");
        }

        return str;
    }

    // ユーザーID逆変換
    public static uint ParseUserCode(string str)
    {
        // Reverses GetUserCodeString: "000,000,042" splits on commas, rejoins as "000000042" and
        // parses to 42. Null, empty or non-numeric input yields 0.
        if (str == null || str.Length == 0) {
            return 0;
        }

        string[] strings = str.Split(","[0]);
        if (strings == null) {
            return 0;
        }

        // Starts as null; the first += turns it into a string, so the loop simply concatenates all
        // the pieces.
        string deleted_noise = null;
        for (int i = 0; i < strings.Length; i++) {
            deleted_noise += strings[i];
        }

        uint userId = 0;
        if (!uint.TryParse(deleted_noise, out userId)) {
            return 0;
        }

        return userId;
    }
    
    //=============================================================
    // ビット操作関数

#region ビット操作
    //--------------------------------------------------------
    // ガベコレ
    
    public static void GcCollect()
    {
        // The second collection reclaims objects whose finalizers ran during
        // WaitForPendingFinalizers.
        System.GC.Collect();
        System.GC.WaitForPendingFinalizers();
        System.GC.Collect();
    }

    //--------------------------------------------------------
    // ビット演算ヘルパー関数

    // 指定ビットを取得する
    public static int GET_BIT(int num)
    {
        // Turns a bit index into a mask, e.g. GET_BIT(3) is 8; the other bit helpers take such
        // masks, not indexes.
        return (1 << num);
    }

    // 指定ビットをセットする
    public static void SET_BIT(ref int dest, int bit)
    {
        dest |= bit;
    }
    // 指定ビットをセット or クリアする
    public static int SET_BIT_IF(ref int dest, int bit, bool isSet)
    {
        // Sets or clears every bit of the mask in dest, then also returns the updated value.
        if (isSet)
        {
            dest |= bit;
        }
        else
        {
            dest &= ~bit;
        }
        return dest;
    }
    // 指定ビットをクリアする
    public static void CLR_BIT(ref int dest, int bit)
    {
        dest &= ~bit;
    }
    // 指定ビットをテグルする
    public static void TGL_BIT(ref int dest, int bit)
    {
        dest ^= bit;
    }
    // 指定ビットがオンかどうかをチェックする
    public static bool CHK_BIT(int dest, int bit)
    {
        // True when any bit of the mask is on; with a zero mask this is always false.
        if ((dest & bit) != 0)
        {
            return true;
        }
        return false;
    }
    // 指定bitがすべてオンかどうかをチェック
    public static bool CHK_ALL_BIT(int dest, int bit)
    {
        // True only when every bit of the mask is on, e.g. dest 0b1010 with mask 0b1000 passes but
        // with mask 0b1100 fails; a zero mask always passes.
        if ((dest & bit) == bit)
        {
            return true;
        }
        return false;
    }
#endregion
    //------------
    // テキストデータ

    public static void CreateFile_PC(string filename, string data)
    {

    }

    public static void CreateFile_Binary(string filename, byte[] bytes)
    {
    }

    public static string ReadFile_PC(string filename)
    {
        string path = Application.dataPath + "/Local/" + filename;
        string str = null;

        return (str);
    }

    public static void DeleteFile_PC(string fileName)
    {
    }

    //-----------------------
    // ファイルストア

    // キャッシュ・データ保存用フォルダを取得
    public static string GetCachePath()
    {
        string path = DeviceInfoUtility.GetActivityFilesPath();
        return path;
    }   

    // データを指定されたパスに保存する
    public static bool SaveBinaryFile(string path, byte[] bytes)
    {
        // Any exception from the write leaves isSuccess false, so callers learn of failure only
        // from the return value.
        bool isSuccess = false;
        try
        {
            File.WriteAllBytes(path, bytes);
            isSuccess = true;
        }
        catch (System.Exception)
        {
        }
        return (isSuccess);
    }

    // ディレクトリが存在するか確認する。なければ作成する
    public static bool CheckDirectory (string path, bool create_dir)
    {
        bool isSuccess = false;
        DirectoryInfo dir_info = null;
        try
        {
            // Returns true when the directory already exists or was created here, and false if
            // construction or Create throws.
            dir_info = new DirectoryInfo (path);
            if ( dir_info.Exists )
            {
                isSuccess = true;
            }
            else
            {
                dir_info.Create ();
                isSuccess = true;
            }
        }
        catch ( Exception )
        {
        }

        return isSuccess;
    }

    // ディレクトリを消す
    public static bool DeleteDirectory (string path)
    {
        bool isSuccess = false;
        DirectoryInfo dir_info = null;

        try
        {
            // Returns false when the directory does not exist; DirectoryInfo.Delete without the
            // recursive flag throws on a non-empty directory, which is caught and also yields
            // false.
            dir_info = new DirectoryInfo (path);
            if (dir_info.Exists == true)
            {
                dir_info.Delete ();
                isSuccess = true;
            }
        }
        catch (Exception)
        {
        }

        return isSuccess;
    }

    // データを指定されたパスから取得する
    public static byte[] LoadBinaryFile(string path)
    {
        byte[] bytes = null;
        try
        {
            // Missing files and read errors both leave bytes null, which callers must check.
            if (File.Exists(path))
            {
                bytes = File.ReadAllBytes(path);
            }
        }
        catch (System.IO.FileNotFoundException)
        {
        }
        catch (System.Exception)
        {

        }

        return (bytes);
    }

    // ファイルを指定されたパスから削除する
    public static void DeleteBinaryFile(string path)
    {
        // Silently does nothing when the file is absent or cannot be deleted.
        try
        {
            if (File.Exists(path))
            {
                File.Delete(path);
            }
        }
        catch (System.IO.FileNotFoundException)
        {
        }
        catch (System.Exception)
        {
        }

    }

    public static void SetClassSpriteName(UISprite sprite, int attribute)
    {
        // Enabled first so a sprite hidden earlier by the default case shows again when a valid
        // value arrives; values other than 1–4 hide it.
        sprite.enabled = true;
        
        switch (attribute)
        {
            case 1:
                sprite.spriteName = "book_class_kn";
                break;
            case 2:
                sprite.spriteName = "book_class_la";
                break;
            case 3:
                sprite.spriteName = "book_class_ar";
                break;
            case 4:
                sprite.spriteName = "book_class_wz";
                break;
            default:
                sprite.enabled = false;
                break;
        }
    }


    public static void SetAttributeSpriteName(UISprite sprite, int attribute)
    {
        // Same pattern as SetClassSpriteName, with values 1–5 mapped and anything else hiding the
        // sprite.
        sprite.enabled = true;

        switch (attribute)
        {
            case 1:
                sprite.spriteName = "zokusei_un";
                break;
            case 2:
                sprite.spriteName = "zokusei_fire";
                break;
            case 3:
                sprite.spriteName = "zokusei_water";
                break;
            case 4:
                sprite.spriteName = "zokusei_holy";
                break;
            case 5:
                sprite.spriteName = "zokusei_dark";
                break;
            default:
                sprite.enabled = false;
                break;
        }
    }

    //-------------------------------------
    // 配列などの安全な開放(全要素をnullなどで消去)
    public static void Release(System.Array array)
    {
        // Array.Clear resets elements to their default, dropping the references they held; the
        // array object itself stays with the caller.
        if (array != null)
        {
            System.Array.Clear(array, 0, array.Length);
        }
    }

    // ポインタで自身も書き換える
    public static void Release<T>(ref T[] array)
    {
        // Also nulls the caller's variable through ref, so later null checks on it see the
        // release.
        if (array != null) {
            System.Array.Clear(array, 0, array.Length);
            array = null;
        }
    }

    // URLかどうかを判定
    public static bool IsAbsoluteURL(string url) {
        if (url == null) return false;

        // Case-sensitive prefix test, so both http and https match.
        return url.StartsWith("http");
    }

    // ローカルキャッシュからデータを読み出す
    public static byte[] LoadFromLocalCache(string fileName)
    {
        byte[] bytes = null;
        try {
            // No existence check; a missing file throws inside the try and returns null.
            bytes = File.ReadAllBytes(fileName);
        }
        catch (System.Exception) {
        }
        return (bytes);
    }

    // ローカルキャッシュにデータを保存
    public static bool SaveToLocalCache(string filePath, byte[] bytes)
    {
        // Each catch leaves isSuccess false; the specific types are treated the same as the
        // general one.
        bool isSuccess = false;
        try
        {
            File.WriteAllBytes(filePath, bytes);
            isSuccess = true;
        }
        catch (System.Security.SecurityException)
        {

        }
        catch (System.UnauthorizedAccessException)
        {

        }
        catch (System.IO.IOException)
        {

        }
        catch (System.Exception)
        {
        }
        return (isSuccess);
    }

    // ローカルキャッシュからファイルを削除する
    public static void DeleteFromLocalCache(string filePath)
    {
        try
        {
            // File.Delete does not throw for a missing file, and other failures are swallowed.
            File.Delete(filePath);
        }
        catch (System.Exception)
        {
        }
    }

    // 8px x 8px のデフォルトテクスチャかどうかチェック
    public static bool IsInvalidTexture(Texture2D tex)
    {
        // An 8 by 8 texture is taken as the placeholder rather than a decoded image.
        if ((tex.width == 8) && (tex.height == 8))
        {
            return (true);
        }

        return (false);
    }

    // Decodes the image bytes into the texture already held in tex (LoadImage resizes it),
    // creating one first when tex is null. Returns whether the bytes decoded.
    public static bool LoadImageTextureToBytes(ref Texture2D tex, byte[] bytes)
    {
        if (tex == null)
        {
            tex = new Texture2D(0, 0, TextureFormat.ARGB32, false, true);
        }
        return tex.LoadImage(bytes);
    }

    // Decodes the image bytes into a new texture stored in tex; the texture tex held before is
    // left to the caller (ComManager.UnloadLoadImage destroys it).
    public static bool CreateImageTextureToBytes(ref Texture2D tex, byte[] bytes)
    {
        tex = new Texture2D(0, 0, TextureFormat.ARGB32, false, true);
        return tex.LoadImage(bytes);
    }

    // 誓いのヨリシロの●●に戻っているかどうかのチェック
    public static bool CheckNowSceneYorishiroTree() {
        // True only while the scene named "YorishiroTree" is loaded.
        if (Application.loadedLevelName == "YorishiroTree") {
            return (true);
        }

        return (false);
    }


    // 文字列の暗号化
    public static string EncryptString_Rijndael(string str, string pass)
    {
        if (str == null || pass == null)
        {
            Debug.LogWarning(">STR or PASS is NULL");
            return null;
        }

        var rijndael = new RijndaelManaged ();
        byte[] key = null;
        byte[] iv = null;
        // Key and IV both come from the password, so the same string and password always give the
        // same Base64 output.
        GenerateKeyFromPassword (pass, rijndael.KeySize, out key, rijndael.BlockSize, out iv);

        rijndael.Key = key;
        rijndael.IV = iv;

        byte[] strBytes = System.Text.Encoding.UTF8.GetBytes(str);
        var decryptor = rijndael.CreateEncryptor ();
        byte[] encryptedBytes = decryptor.TransformFinalBlock(strBytes, 0, strBytes.Length);
        decryptor.Dispose ();

        // Base64 keeps the ciphertext storable as text; DecryptString_Rijndael decodes it back
        // before decrypting.
        return(System.Convert.ToBase64String(encryptedBytes));
    }

    // 文字列の復号化
    public static string DecryptString_Rijndael(string str, string pass)
    {
        if (str == null || pass == null)
        {
            Debug.LogWarning(">STR or PASS is NULL");
            return null;
        }
                                   
        var rijndael = new RijndaelManaged ();
        byte[] key = null;
        byte[] iv = null;
        GenerateKeyFromPassword (pass, rijndael.KeySize, out key, rijndael.BlockSize, out iv);
        
        rijndael.Key = key;
        rijndael.IV = iv;

        try
        {
            // Invalid Base64 or a failed decryption throws here and lands in the catch below.
            byte [] strBytes = Convert.FromBase64String (str);
            var decryptor = rijndael.CreateDecryptor();
            byte [] decodeBytes = decryptor.TransformFinalBlock (strBytes, 0, strBytes.Length);
            decryptor.Dispose ();

            Debug.LogWarning(">DECODE_STR : " +str);

            return System.Text.Encoding.UTF8.GetString(decodeBytes);
        }
        catch (Exception e)
        {
            Debug.LogWarning(">DECODE_STR : " +str);
            Debug.LogWarning(">ERROR : " +e);
            // On failure the input is returned unchanged rather than null, so a value that was
            // never encrypted passes through as is.
            return str;
        }
    }

    private static void GenerateKeyFromPassword(
        string pass,
        int keySize,
        out byte[] key,
        int blockSize,
        out byte[] iv)
    {
        // Encryption and decryption must derive identically, so changing this salt, the iteration
        // count or the branch choice makes existing ciphertext undecryptable.
        byte[] saltBytes = System.Text.Encoding.UTF8.GetBytes("EXAMPLE_SALT");
        string sysVer = RuntimeEnvironment.GetSystemVersion();
        string[] verStrArray = sysVer.Split('.');
        // The runtime version string is split on dots and the leading character of its first part
        // is dropped before parsing, e.g. "v2.0.50727" gives 2, selecting Rfc2898DeriveBytes;
        // lower versions use PasswordDeriveBytes.
        int ve = int.Parse(verStrArray[0].Substring(1));
        if (ve >= 2)
        {
            HMAC.Create();
            Rfc2898DeriveBytes deriveBytes = new Rfc2898DeriveBytes(pass, saltBytes);
            deriveBytes.IterationCount = 1000;
            // Sizes arrive in bits, so with RijndaelManaged's defaults of 256-bit keys and 128-bit
            // blocks this takes 32 key bytes, then the next 16 bytes of the same stream for the
            // IV.
            key = deriveBytes.GetBytes(keySize / 8);
            iv = deriveBytes.GetBytes(blockSize / 8);
        }
        else
        {
            PasswordDeriveBytes deriveBytes = new PasswordDeriveBytes(pass, saltBytes);
            deriveBytes.IterationCount = 1000;
            key = deriveBytes.GetBytes(keySize / 8);
            iv = deriveBytes.GetBytes(blockSize / 8);
        }
    }
}
