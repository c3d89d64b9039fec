/*
 * Single getter for an object's raw byte data; several source interfaces inherit it.
 */
namespace SftpClient {
  internal interface IDataProvider {
    byte[] GetData();
  }
}
