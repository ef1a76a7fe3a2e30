/*
 * Permission levels, from viewing or using (0) through input and edit to deleting (3).
 */
namespace ELVONIX.DbObject
{
    enum AuthorityType // 권한별 분류
    {
        VIEW_OR_USE = 0,
        INPUT = 1,
        EDIT = 2,
        DEL = 3
    }
}
