/*
 * Serializable record of a player's hash and pseudo, converted to and from bytes with
 * BinaryFormatter. Reading goes through BundleBinder, which accepts only this type. It returns
 * null rather than throwing on empty or unreadable data.
 */
using System;
using System.IO;
using System.Runtime.Serialization;
using System.Runtime.Serialization.Formatters.Binary;

[Serializable]
public class GPGSaveDataBundle
{
    public GPGSaveDataBundle(string playerHash, string playerPseudo)
    {
        _playerHash = playerHash;
        _playerPseudo = playerPseudo;
    }

    private string _playerHash;
    private string _playerPseudo;

    public static GPGSaveDataBundle FromByteArray(byte[] array)
    {
        // Null and empty input both log a warning and yield null.
        if (array == null || array.Length == 0)
        {
            UnityEngine.Logger.LogWarning("Serialization of zero sized array!", UnityEngine.LogLevel.Warning, "GPGS");
            return null;
        }

        using (MemoryStream stream = new MemoryStream(array))
        {
            try
            {
                BinaryFormatter formatter = new BinaryFormatter();
                // Any type name other than this class makes Deserialize throw, and the catch below
                // turns that into a null result.
                formatter.Binder = new BundleBinder();
                GPGSaveDataBundle bundle = (GPGSaveDataBundle)formatter.Deserialize(stream);
                return bundle;
            }
            catch (Exception ex)
            {
                // The error is logged, and control falls through to the null return after the
                // stream is disposed.
                UnityEngine.Logger.LogError("Error when reading stream: " + ex.Message, UnityEngine.LogLevel.Warning, "GPGS");
            }
        }

        return null;
    }

    public static byte[] ToByteArray(GPGSaveDataBundle bundle)
    {
        BinaryFormatter formatter = new BinaryFormatter();
        byte[] result;

        // Serializing...
        using (MemoryStream stream = new MemoryStream())
        {
            // No binder is set on write, because it only restricts which types are read back.
            formatter.Serialize(stream, bundle);
            result = stream.ToArray();
        }
        return result;
    }

    public override string ToString()
    {
        return "Pseudo=" + _playerPseudo + " Hash=" + _playerHash;
    }

    // Only allows the bundle type to be read back from a stream.
    private sealed class BundleBinder : SerializationBinder
    {
        public override Type BindToType(string assemblyName, string typeName)
        {
            // Compared by full type name only; the assembly name is ignored.
            if (typeName == typeof(GPGSaveDataBundle).FullName)
                return typeof(GPGSaveDataBundle);
            throw new SerializationException("Unexpected type in save data: " + typeName);
        }
    }
}
