/*
 * Two execution modes, Post and Send, with no other members.
 */
namespace MelneRia.Multithreading
{
    internal enum ExecutionType
    {
        Post,
        Send
    }
}
