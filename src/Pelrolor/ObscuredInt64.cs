/*
 * Holds a long in disguised form and converts implicitly to and from long. Every change therefore
 * decodes, computes and re-encodes with a fresh salt: a random one in the editor, 333 elsewhere.
 * Values below the threshold are stored multiplied by the salt; larger ones are stored as quotient
 * plus remainder. Bit 8 of Operator records which form is used, and the stored value is bitwise
 * complemented.
 */
using UnityEngine;

namespace Pelrolor
{
    public struct ObscuredInt64
    {
        long Salt;
        long Value;
        long Remainder;
        long Operator;

        public ObscuredInt64(long value)
        {
            Salt = Application.isEditor ? Random.Range(2, int.MaxValue) : 333;
            Operator = Salt * 3;

            if (value < 4294967298L)
            {
                // With salt 333, a value of 10 is stored as ~3330, and reading it back gives 3330
                // / 333 = 10.
                Value = Salt * value;
                Remainder = 0;
                Operator |= 0x8;
            }
            else
            {
                Value = value / Salt;
                Remainder = value % Salt;
                Operator &= ~0x8L;
            }
            Value = ~Value;
        }

        long GetRealValue()
        {
            long Res = ~Value;
            // The mask keeps only the branch bit, so writing it back leaves the result unchanged.
            if ((Operator &= 0x8) != 0)
                Res /= Salt;
            else
                Res = Res * Salt + Remainder;

            return Res;
        }

        public static implicit operator long(ObscuredInt64 oInt)
        {
            return oInt.GetRealValue();
        }

        public static implicit operator ObscuredInt64(long value)
        {
            return new ObscuredInt64(value);
        }

        public static ObscuredInt64 operator ++(ObscuredInt64 value)
        {
            value = (ObscuredInt64)((long)value + 1);
            return value;
        }

        public override string ToString()
        {
            return GetRealValue().ToString();
        }
    }
}
