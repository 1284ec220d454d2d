/*
 * Creates a new PowerPoint document from an untyped tender object.
 */
using System;

namespace Beldelin.PromotionalOffice.Module
{
    public interface IPromoPowerPointService
    {
        void CreateNewPowerPointDocument(Object tender);
    }
}
