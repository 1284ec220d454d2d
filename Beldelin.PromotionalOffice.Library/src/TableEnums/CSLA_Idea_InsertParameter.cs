/*
 * Insert parameters for an idea, with slots for the new id and TIMESTAMP.
 */
namespace Beldelin.PromotionalOffice.Library.TableEnums
{
    public enum CSLA_Idea_InsertParameter
    {
        Show,
        Description,
        NewIdeaId, 
        NewTIMESTAMP
    }
}
