/*
 * Declares an awaitable share of a title, a message and a file path.
 */
using System.Threading.Tasks;
namespace Eldadex
{
    public interface IShare
    {
        Task Show(string title, string message, string filePath);
    }
}
