/*
 * Combines four source interfaces with six getters, each returning a BigNum: owner, group, size,
 * time, permission and type attributes.
 */
namespace SftpClient {
  internal interface IAttributeSource : IOperationSource, IStreamHolder, IDataProvider, IItemSource {
    BigNum GetOwnerAttributes();
    BigNum GetGroupAttributes();
    BigNum GetSizeAttributes();
    BigNum GetTimeAttributes();
    BigNum GetPermissionAttributes();
    BigNum GetTypeAttributes();
  }
}
