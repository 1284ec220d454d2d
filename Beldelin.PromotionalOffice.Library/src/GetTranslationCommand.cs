/*
 * Fetches the translator module's files for five languages on the data portal and returns them to
 * the caller. GetTranslationFiles runs the command, DataPortal_Execute fills _files through
 * AddFile, and the list travels back on the serialized command. Any failure reaches the caller as
 * PromotionalOfficeServerException.
 */
using System;
using System.Collections.Generic;
using Csla;
using Beldelin.PromotionalOffice.Common.Pluginbase;
using Beldelin.PromotionalOffice.Module.Translator;
using Beldelin.PromotionalOffice.Common;

namespace Beldelin.PromotionalOffice.Library
{
    [Serializable]
    public class GetTranslationCommand : CommandBase<GetTranslationCommand>
    {
        private List<TranslationFile> _files;

        /// <summary>
        /// Marked serializable so the files can be carried back together with the command.
        /// </summary>
        [Serializable]
        public class TranslationFile
        {
            public string FileName { get; private set; }
            public Byte[] Bytes { get; private set; }

            public TranslationFile(string fileName, byte[] bytes)
            {
                FileName = fileName;
                Bytes = bytes;
            }
        }

        /// <summary>
        /// Prevent direct creation
        /// </summary>
        private GetTranslationCommand()
        {
        }

        protected override void DataPortal_Execute()
        {
            // A new list is created on each execution, so a run returns only the five files it
            // adds.
            _files = new List<TranslationFile>();
            ITranslatorModule translator = POServiceProvider.GetService<ITranslatorModule>();

            AddFile(translator, Language.Dutch);
            AddFile(translator, Language.English);
            AddFile(translator, Language.French);
            AddFile(translator, Language.German);
            AddFile(translator, Language.Spanish);
        }

        private void AddFile(ITranslatorModule translatorModule, Language language)
        {
            // The file name is the culture's two-letter language code plus ".bin"; e.g. a code of
            // "de" gives "de.bin".
            _files.Add(new TranslationFile(
                string.Format("{0}.bin",language.Culture.TwoLetterISOLanguageName),
                translatorModule.GetFile(language)));
        }

        public static List<TranslationFile> GetTranslationFiles()
        {
            try
            {
                GetTranslationCommand cmd = DataPortal.Execute(new GetTranslationCommand());
                return cmd._files;
            }
            catch(Exception ex)
            {
                // The original exception is kept as the inner exception.
                throw new PromotionalOfficeServerException("The Service is not available", ex);
            }
        }
    }
}
