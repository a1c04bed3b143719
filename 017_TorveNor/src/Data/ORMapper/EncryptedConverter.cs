/*
 * Stores a member as an encrypted binary column. On write, GetValue turns the member into bytes by
 * its TypeCode, adds a validation prefix and encrypts with the ORM key using AES. On read,
 * SetValue decrypts, strips the prefix and rebuilds a value of the member's declared type. Once
 * data is marked as upgraded, a failed check retries with the old ORM key, and bytes that throw on
 * decryption are parsed as they are. Both static methods are public so other code can use the same
 * format.
 */
using System;
using System.Collections.Concurrent;
using System.IO;
using System.Reflection;
using System.Runtime.Serialization.Formatters.Binary;
using System.Security.Cryptography;
using System.Text;
using TorveNor.Data.ORMapper.DatabaseDrivers;
using TorveNor.Data.ORMapper.Encryption;
using TorveNor.Utilities;
using TorveNor.Utilities.Data;
using System.Runtime.Serialization;
using TorveNor.Data.ORMapper;
using TorveNor.ServiceLayer;
using TorveNor.ServiceLayer.Utilities;
using TorveNor.ServiceLayer.Actions.Common;

namespace TorveNor.Data.ORMapper
{
	/// <summary>
	/// This class provides logic for converting raw data into .Net data types
	/// </summary>
	[DataContract]
	public class EncryptedConverter : BaseConverter
	{
		/// <summary>
		/// Returns null for a null value or for one whose byte form is null or empty, so an empty
		/// string is stored as null. The encoding is chosen by type, not by value's runtime type,
		/// and Nullable&lt;T&gt; is reduced to T.
		/// </summary>
		public static byte[] GetEncryptedValue(object value, Type type)
		{

			byte[] bytes = null;

			if (value != null) // encrypt if there is a value
			{

				TypeCode typeCode = Type.GetTypeCode(type);

				// When handling nullable types, TypeCode returns Object.  Get the underlying type
				if (typeCode == TypeCode.Object && type.IsGenericType && (type.GetGenericTypeDefinition() == typeof(Nullable<>)))
				{

					typeCode = Type.GetTypeCode(Nullable.GetUnderlyingType(type));
				}

				switch (typeCode)
				{
					case TypeCode.Empty:
						bytes = null;
						break;
					case TypeCode.DBNull:
						bytes = null;
						break;
					case TypeCode.Boolean:
						// These cases find the BitConverter.GetBytes overload for value's runtime
						// type by reflection; the bytes follow the machine's byte order and are
						// read back by the matching BitConverter method below.
						bytes = (byte[])typeof(BitConverter).GetMethod("GetBytes", new Type[] { value.GetType() }).Invoke(null, new object[] { value });
						break;
					case TypeCode.Char:
						bytes = (byte[])typeof(BitConverter).GetMethod("GetBytes", new Type[] { value.GetType() }).Invoke(null, new object[] { value });
						break;
					case TypeCode.SByte:
						bytes = (byte[])typeof(BitConverter).GetMethod("GetBytes", new Type[] { value.GetType() }).Invoke(null, new object[] { value });
						break;
					case TypeCode.Int16:
						bytes = (byte[])typeof(BitConverter).GetMethod("GetBytes", new Type[] { value.GetType() }).Invoke(null, new object[] { value });
						break;
					case TypeCode.UInt16:
						bytes = (byte[])typeof(BitConverter).GetMethod("GetBytes", new Type[] { value.GetType() }).Invoke(null, new object[] { value });
						break;
					case TypeCode.Int32:
						bytes = (byte[])typeof(BitConverter).GetMethod("GetBytes", new Type[] { value.GetType() }).Invoke(null, new object[] { value });
						break;
					case TypeCode.UInt32:
						bytes = (byte[])typeof(BitConverter).GetMethod("GetBytes", new Type[] { value.GetType() }).Invoke(null, new object[] { value });
						break;
					case TypeCode.Int64:
						bytes = (byte[])typeof(BitConverter).GetMethod("GetBytes", new Type[] { value.GetType() }).Invoke(null, new object[] { value });
						break;
					case TypeCode.UInt64:
						bytes = (byte[])typeof(BitConverter).GetMethod("GetBytes", new Type[] { value.GetType() }).Invoke(null, new object[] { value });
						break;
					case TypeCode.Single:
						bytes = (byte[])typeof(BitConverter).GetMethod("GetBytes", new Type[] { value.GetType() }).Invoke(null, new object[] { value });
						break;
					case TypeCode.Double:
						bytes = (byte[])typeof(BitConverter).GetMethod("GetBytes", new Type[] { value.GetType() }).Invoke(null, new object[] { value });
						break;
					case TypeCode.Decimal:
						//Cannot just use bitconverter on decimals
						bytes = new byte[16];
						// Decimal is written as its four GetBits integers, each low byte first, in
						// the order lo, mid, hi, flags. For example 1.5m has bits {15, 0, 0,
						// 0x00010000}, so bytes[0] is 15 and bytes[14] is 1.
						Int32[] bits = Decimal.GetBits((decimal)value);
						Int32 lo = bits[0];
						Int32 mid = bits[1];
						Int32 hi = bits[2];
						Int32 flags = bits[3];

						bytes[0] = (byte)lo;
						bytes[1] = (byte)(lo >> 8);
						bytes[2] = (byte)(lo >> 16);
						bytes[3] = (byte)(lo >> 24);

						bytes[4] = (byte)mid;
						bytes[5] = (byte)(mid >> 8);
						bytes[6] = (byte)(mid >> 16);
						bytes[7] = (byte)(mid >> 24);

						bytes[8] = (byte)hi;
						bytes[9] = (byte)(hi >> 8);
						bytes[10] = (byte)(hi >> 16);
						bytes[11] = (byte)(hi >> 24);

						bytes[12] = (byte)flags;
						bytes[13] = (byte)(flags >> 8);
						bytes[14] = (byte)(flags >> 16);
						bytes[15] = (byte)(flags >> 24);
						break;
					case TypeCode.Byte:
						bytes = new byte[] { (byte)value };
						break;
					case TypeCode.DateTime:
						// No need to worry about DateTime.MinValue or MaxValue since they are not considered valid dates anywhere in the system
						DateTime convertedValue = (DateTime)value;
						// ToBinary packs the Kind together with the ticks into 8 bytes, which the
						// new-key read path turns back with DateTime.FromBinary.
						bytes = BitConverter.GetBytes(convertedValue.ToBinary());
						break;
					case TypeCode.String:
						bytes = Encoding.Unicode.GetBytes((string)value);
						break;
					default:
						// Any other type is written with BinaryFormatter, so it must be
						// serializable by that formatter, and the read side uses the same
						// formatter.
						BinaryFormatter formatter = new BinaryFormatter();
						using (MemoryStream stream = new MemoryStream())
						{
							formatter.Serialize(stream, value);
							bytes = stream.ToArray();
						}
						break;
				}
			}

			if (bytes != null && bytes.Length > 0)
			{
				var helper = new EncryptionHelper(EncryptionScheme.Deterministic);
				var key = EncryptionKeys.Instance.GetORMKey();
				// The validation prefix is added before encryption so that, after decryption,
				// IsByteArrayValid can check the result, and GetDecryptedValue can strip the
				// prefix.
				return helper.EncryptByteArray(key, EncryptionHelper.AddValidationPrefix(bytes), SymetricalCryptographyTypes.Aes);
			}
			else
				return null;
		}

		public static T GetDecryptedValue<T>(byte[] encryptedValue)
		{
			// Always strips the validation prefix. A null result cast to a non-nullable value type
			// T throws.
			return (T)GetDecryptedValue(encryptedValue, typeof(T), true);
		}

		/// <summary>
		/// Returns null for null input. useNewKey is true when the data is not marked as upgraded,
		/// or when the current or the old key yields valid bytes. It stays false when both keys
		/// fail or when decryption throws, and that choice only matters for DateTime.
		/// </summary>
		public static object GetDecryptedValue(byte[] encryptedValue, Type type, bool stripValidPrefix = true)
		{

			object value = null;

			if (encryptedValue != null)
			{
				var helper = new EncryptionHelper(EncryptionScheme.Deterministic);
				var key = EncryptionKeys.Instance.GetORMKey();
				byte[] decryptedBytes = null;
				bool useNewKey = false;

				try
				{
					decryptedBytes = helper.DecryptByteArray(key, encryptedValue, SymetricalCryptographyTypes.Aes);
					if (EncryptionHelper.EncryptedDataHasBeenUpgraded())  // this is a big upgrade when moving from old to new keys
					{
						if (!EncryptionHelper.IsByteArrayValid(decryptedBytes))
						{
							// can't decrypt with new keys, try with old key
							LogConstants.SYSTEM.Error("Encrypted data could not be read, trying ORM-OLD key.  This could be a problem with encryption keys.  Please check /system/administration/encryption");
							// The issue is recorded by a background job queued for now, so the
							// read does not wait for it; the closure captures type and the
							// encrypted bytes.
							ThreadJobService.AddToQueue(DateUtilities.FastNow(), new DefaultThreadJob(() =>
							{
								EncryptionKeyChangeIssue.RecordIssue(type.FullName, encryptedValue);
							}));
							key = EncryptionKeys.Instance.GetORMOldKey();
							decryptedBytes = helper.DecryptByteArray(key, encryptedValue, SymetricalCryptographyTypes.Aes);
							if (!EncryptionHelper.IsByteArrayValid(decryptedBytes))
							{
								// can't decrypt with old key, check for any failover keys
								LogConstants.SYSTEM.Error("Encrypted data could not be read with OLD KEY.  This is a serious problem and could represent loss of data.  Please check /system/administration/encryption");

								ThreadJobService.AddToQueue(DateUtilities.FastNow(), new DefaultThreadJob(() =>
								{
									EncryptionKeyChangeIssue.RecordIssue("Failover " + type.FullName, encryptedValue);
								}));

							}
							else
								useNewKey = true;
						}
						else
							useNewKey = true;
					}
					else
						useNewKey = true;
				}
				catch (System.Exception)
				{
					// useNewKey stays false here, which sends DateTime values down the legacy
					// branch below.
					decryptedBytes = encryptedValue;
					// this exception can happen when attempting to decrypt data that isn't encryped yet, i.e., an upgrade from older versions.
				}

				// The prefix is removed on every path above, including the fallback that kept the
				// stored bytes.
				if (stripValidPrefix)
					decryptedBytes = EncryptionHelper.RemoveValidationPrefix(decryptedBytes);

				TypeCode typeCode = Type.GetTypeCode(type);

				// When handling nullable types, TypeCode returns Object.  Get the underlying type
				if (typeCode == TypeCode.Object && type.IsGenericType && (type.GetGenericTypeDefinition() == typeof(Nullable<>)))
				{
					typeCode = Type.GetTypeCode(Nullable.GetUnderlyingType(type));
				}

				// Each case reverses the encoding in GetEncryptedValue for the same TypeCode. The
				// bytes carry no type marker, so type must match the one used on write.
				switch (typeCode)
				{
					case TypeCode.Empty:
						value = null;
						break;
					case TypeCode.DBNull:
						value = null;
						break;
					case TypeCode.Boolean:
						value = BitConverter.ToBoolean(decryptedBytes, 0);
						break;
					case TypeCode.Char:
						value = BitConverter.ToChar(decryptedBytes, 0);
						break;
					case TypeCode.Double:
						value = BitConverter.ToDouble(decryptedBytes, 0);
						break;
					case TypeCode.Int16:
						value = BitConverter.ToInt16(decryptedBytes, 0);
						break;
					case TypeCode.Int32:
						value = BitConverter.ToInt32(decryptedBytes, 0);
						break;
					case TypeCode.Int64:
						value = BitConverter.ToInt64(decryptedBytes, 0);
						break;
					case TypeCode.SByte:
						value = (sbyte)decryptedBytes[0];
						break;
					case TypeCode.Single:
						value = BitConverter.ToSingle(decryptedBytes, 0);
						break;
					case TypeCode.UInt16:
						value = BitConverter.ToUInt16(decryptedBytes, 0);
						break;
					case TypeCode.UInt32:
						value = BitConverter.ToUInt32(decryptedBytes, 0);
						break;
					case TypeCode.UInt64:
						value = BitConverter.ToUInt64(decryptedBytes, 0);
						break;
					case TypeCode.Decimal:
						// Rebuilds the four GetBits integers from little-endian groups of four
						// bytes, the inverse of the write side.
						value = new decimal(new[] {
							decryptedBytes[0] | decryptedBytes[1] << 8 | decryptedBytes[2] << 0x10 | decryptedBytes[3] << 0x18,
							decryptedBytes[4] | decryptedBytes[5] << 8 | decryptedBytes[6] << 0x10 | decryptedBytes[7] << 0x18,
							decryptedBytes[8] | decryptedBytes[9] << 8 | decryptedBytes[10] << 0x10 | decryptedBytes[11] << 0x18,
							decryptedBytes[12] | decryptedBytes[13] << 8 | decryptedBytes[14] << 0x10 | decryptedBytes[15] << 0x18});
						break;
					case TypeCode.Byte:
						value = decryptedBytes[0];
						break;
					case TypeCode.DateTime:
						// No need to worry about DateTime.MinValue or MaxValue since they are not considered valid dates anywhere in the system
						if (useNewKey)
						{
							value = DateTime.FromBinary(BitConverter.ToInt64(decryptedBytes, 0));
						}
						else
						{
							// there are cases of legacy data that still use this datetime conversion logic, got to keep supporting it.
							// If the converter is set to use new keys, there's no way to do this kind of od fashioned conversion on our bytes.
							if (decryptedBytes.Length == 8)
							{
								// After the whole array is reversed, the last four original bytes,
								// read big-endian, become epoch and are used as milliseconds. The
								// first four become time and are used as days. For example, bytes
								// 00 00 00 02 00 00 03 E8 give time 2 and epoch 1000, which is two
								// days and one second after the base date. Other lengths leave
								// value null.
								Array.Reverse(decryptedBytes);
								var epoch = BitConverter.ToInt32(decryptedBytes, 0);
								var time = BitConverter.ToInt32(decryptedBytes, 4);
								value = new DateTime(1900, 1, 1).Add(new TimeSpan(time, 0, 0, 0, epoch));
							}							
						}
						break;
					case TypeCode.String:
						value = Encoding.Unicode.GetString(decryptedBytes);
						break;
					default:
						BinaryFormatter formatter = new BinaryFormatter();
						using (MemoryStream stream = new MemoryStream(decryptedBytes))
						{
							value = formatter.Deserialize(stream);
						}
						break;
				}

			}

			return value;
		}

		public override object ConvertParameterValue(object currentValue)
		{
			if (currentValue != null && currentValue != DBNull.Value && currentValue.GetType() != typeof(byte[]))
			{
				// Byte arrays, null and DBNull pass through unchanged; anything else is encrypted
				// by its runtime type, since no member type is known here.
				return GetEncryptedValue(currentValue, currentValue.GetType());
			}
			else
			{
				return currentValue;
			}
		}

		public EncryptedConverter() : base(DynamicORM.DatabaseDriver, DataBaseFieldType.t_binary, false)
		{
		}

		public override void SetValue(IORMEntity owner, System.Type childPropertyType, bool isChildArray, string fieldName, object value, DataMemberAccessor accessor)
		{
			// The member is looked up again by fieldName on the owner's runtime type instead of
			// using the accessor passed in, and GetValue does the same; decryption targets that
			// member's DataType.
			DataMemberAccessor member = DataUtilities.GetDataMemberAccessor(owner.GetType(), fieldName);
			member.SetValue(owner, GetDecryptedValue((byte[])value, member.DataType));
		}

		public override object GetValue(IORMEntity owner, System.Type childPropertyType, bool isChildArray, string fieldName, DataMemberAccessor accessor)
		{
			DataMemberAccessor member = DataUtilities.GetDataMemberAccessor(owner.GetType(), fieldName);
			var converted = GetEncryptedValue(member.GetValue(owner), member.DataType);
			// A null result, from a null member or an empty byte form, is written as DBNull.
			if (converted != null)
				return converted;
			else
				return DBNull.Value;
		}


		public EncryptedConverter(IORMDatabaseInterface driver) : base(driver, DataBaseFieldType.t_binary, false)
		{
		}
    }
}
