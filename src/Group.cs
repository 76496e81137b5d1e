/*
 * A group record with no members beyond what DBItem<Group> gives.
 */
using CMN;

namespace Staff.New
{
    public class Group : DBItem<Group>
    {
    }
}
