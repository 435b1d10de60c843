/*
 * Platform hook, registered with DependencyService, that returns the current screen as bytes.
 */
using System.Threading.Tasks;

namespace pelnoto
{
    public interface IScreen
    {
        Task<byte[]> CaptureScreenAsync();
    }
}
