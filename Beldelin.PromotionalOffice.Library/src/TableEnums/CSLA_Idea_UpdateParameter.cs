/*
 * Idea update parameters, identified by IdeaId and TIMESTAMP.
 */
namespace Beldelin.PromotionalOffice.Library.TableEnums
{
    public enum CSLA_Idea_UpdateParameter
    {
        IdeaId,
        TIMESTAMP,
        Show,
        Description,
        NewIdeaId,
        NewTIMESTAMP
    }
}
