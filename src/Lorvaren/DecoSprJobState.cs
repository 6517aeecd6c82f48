/*
 * Three states, empty, create and delete, valued 0 to 2.
 */
namespace Lorvaren
{
    public enum DecoSprJobState
    {
        EMPTY = 0,
        CREATE = 1,
        DELETE = 2,     
    }
}
