// Stand-in for the maker's framework: FSG.Util.Helpers.SerializationHelpers, vectors and floats to bytes and back.
using System;
using System.Collections.Generic;
using System.Linq;
using UnityEngine;

namespace FSG.Util.Helpers
{
    /// <summary>
    /// Floats as BitConverter writes them; a reader takes its bytes at offset and moves offset past them.
    /// </summary>
    public static class SerializationHelpers
    {
        public static IEnumerable<byte> Vector3ToBytes(Vector3 v)
        {
            return BitConverter.GetBytes(v.x).Concat(BitConverter.GetBytes(v.y)).Concat(BitConverter.GetBytes(v.z));
        }

        public static IEnumerable<byte> QuaternionToBytes(Quaternion q)
        {
            return Vector3ToBytes(new Vector3(q.x, q.y, q.z)).Concat(BitConverter.GetBytes(q.w));
        }

        public static float BytesToFloat(byte[] data, ref int offset)
        {
            float value = BitConverter.ToSingle(data, offset);
            offset += 4;
            return value;
        }

        public static Vector3 BytesToVector3(byte[] data, ref int offset)
        {
            return new Vector3(BytesToFloat(data, ref offset), BytesToFloat(data, ref offset), BytesToFloat(data, ref offset));
        }

        public static Quaternion BytesToQuaternion(byte[] data, ref int offset)
        {
            return new Quaternion(BytesToFloat(data, ref offset), BytesToFloat(data, ref offset), BytesToFloat(data, ref offset), BytesToFloat(data, ref offset));
        }
    }
}
