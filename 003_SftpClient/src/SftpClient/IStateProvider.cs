/*
 * Single getter returning a StateInfo.
 */
namespace SftpClient {
  internal interface IStateProvider {
    StateInfo GetState();
  }
}
