/*
 * Severity levels numbered from 1: Info is 1, Error is 2.
 */
namespace DorreNix
{
    // エラーの種類
    public enum ErrorKind
    {
        Info = 1,
        Error = 2,
    }

}
