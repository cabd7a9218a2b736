/*
 * Enumerates three item kinds, bucket, tree and stone, valued 0 to 2.
 */
namespace TELRELOR
{
    public enum StoneAgeItemType
    {
        bucket,
        tree,
        stone,
    }

  
}
