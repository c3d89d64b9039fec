/*
 * Returns a list of descriptive property names and a flag saying whether the object should be
 * serialized.
 */
namespace SftpClient {
  internal interface IDescriptiveProps {
    string[] GetDescriptiveProps();
    bool GetShouldSerialize();
  }
}
