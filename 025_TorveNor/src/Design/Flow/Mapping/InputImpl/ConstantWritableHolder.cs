/*
 * Stores one constant value together with its type's full name, so Read can find the type again
 * and read the value back as that type. Save writes nothing for a null value, and Read treats a
 * missing or empty type name as null.
 */
using TorveNor.Design.ConfigurationStorage;
using TorveNor.Design.ConfigurationStorage.Attributes;
using TorveNor.Utilities;
using System;

namespace TorveNor.Design.Flow.Mapping.InputImpl
{
  [Writable]
  public class ConstantWritableHolder : IWritable
  {
    public object Value { get; set; }

    public void Read(ReadStream stream)
    {
      string typeName = stream.GetValue<string>("ValueType");
      if (string.IsNullOrEmpty(typeName))
      {
        this.Value = (object) null;
      }
      else
      {
        // When the name is not found and holds "[]", the element type is looked up instead and
        // made into an array type, for example "System.String[]" gives System.String and then
        // string[].
        Type type = TypeUtilities.FindTypeByFullName(typeName, true);
        if ((object) type == null)
        {
          if (typeName.Contains("[]"))
          {
            type = TypeUtilities.FindTypeByFullName(typeName.Replace("[]", ""), true);
            if ((object) type != null)
              type = type.MakeArrayType();
          }
          // A type that still cannot be resolved fails the read.
          if ((object) type == null)
            throw new Exception(string.Format("type '{0}' was not found", (object) typeName));
        }
        this.Value = stream.GetValue("Value", type);
      }
    }

    public void Save(WriteStream stream)
    {
      if (this.Value == null)
        return;
      stream.Add("ValueType", (object) this.Value.GetType().FullName);
      stream.Add(nameof (Value), this.Value);
    }
  }
}
