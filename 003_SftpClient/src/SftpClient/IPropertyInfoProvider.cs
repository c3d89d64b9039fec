/*
 * Same two members as IDescriptiveProps: descriptive property names and a serialize flag.
 */
namespace SftpClient {
  internal interface IPropertyInfoProvider {
    string[] GetDescriptiveProps();
    bool GetShouldSerialize();
  }
}
