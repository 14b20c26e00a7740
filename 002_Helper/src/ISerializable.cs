/*
 * Load must read fields in the same order that Save writes them.
 */
using System.IO;

public interface ISerializable
{
  void Save(BinaryWriter writer);

  void Load(BinaryReader reader);
}
