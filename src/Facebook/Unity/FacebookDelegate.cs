/*
 * Generic callback for Facebook Unity calls, receiving a result that implements IResult.
 */
namespace Facebook.Unity
{
    public delegate void FacebookDelegate<T>(T result) where T: IResult;
}
