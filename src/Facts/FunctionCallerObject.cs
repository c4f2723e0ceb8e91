/*
 * Identifies a caller by workbook name alone. Two instances are equal when their names match by
 * ordinal comparison, including when both are null, and the hash follows the same name.
 */
using System;
namespace RalvoNor.Addin.Excel.Facts
{
  internal class FunctionCallerObject : IEquatable<FunctionCallerObject>
  {
    internal string WorkbookName { get; set; }

    public bool Equals(FunctionCallerObject other)
    {
      if (ReferenceEquals(other, null))
        return false;

      if (ReferenceEquals(this, other))
        return true;

      return string.Equals(WorkbookName, other.WorkbookName);
    }

    public override bool Equals(object obj)
    {
      if (ReferenceEquals(obj, null))
        return false;
      if (ReferenceEquals(this, obj))
        return true;
      // The exact type match means a subclass instance never equals a base-class instance.
      if (obj.GetType() != GetType())
        return false;
      return Equals((FunctionCallerObject)obj);
    }

    /// <summary>
    /// Null names hash to 0. Because the hash depends on WorkbookName, changing the name while the
    /// object sits in a hashed collection makes the entry unreachable.
    /// </summary>
    public override int GetHashCode()
    {
      if (WorkbookName == null) return 0;
      return WorkbookName.GetHashCode();
    }

    public static bool operator ==(FunctionCallerObject left, FunctionCallerObject right)
    {
      // The static object.Equals handles null on either side before calling the override.
      return Equals(left, right);
    }

    public static bool operator !=(FunctionCallerObject left, FunctionCallerObject right)
    {
      return !Equals(left, right);
    }
  }
}
