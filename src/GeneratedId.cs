namespace UnityEngine.Cloud.Analytics
{
    using System;
    using System.Security.Cryptography;

    internal class GeneratedId
    {
        GeneratedId(long id)
        {
            Id = id;
        }

        public long Id { get; private set; }

        public static GeneratedId Generate()
        {
            return new GeneratedId(GetLongRandom());
        }

        /// <summary>
        /// Takes the value as given, without the non-negative rule of Generate.
        /// </summary>
        public static GeneratedId CreateFromValue(long valueId)
        {
            return new GeneratedId(valueId);
        }

        // RNGCryptoServiceProvider is somewhat slow, but as we only need to call this once per session/app it is ok
        static long GetLongRandom()
        {
            RNGCryptoServiceProvider rng = new RNGCryptoServiceProvider();
            byte[] buf = new byte[8];
            rng.GetBytes(buf);
            // Masking the sign bit keeps the value non-negative; an all-ones buffer gives
            // long.MaxValue, and zero is possible.
            return (long)BitConverter.ToUInt64(buf, 0) & long.MaxValue;
        }

        public override string ToString()
        {
            return Id.ToString();
        }
    }
}
