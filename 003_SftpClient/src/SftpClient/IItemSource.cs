/*
 * Single getter returning a BigNum; several source interfaces inherit it.
 */
namespace SftpClient {
  internal interface IItemSource {
    BigNum GetItem();
  }
}
