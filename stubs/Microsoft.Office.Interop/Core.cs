// Plain stand-in for the Office core interop written for this project: COM add-in lookup and custom
// document properties, kept in memory by the stand-in hosts.
using System;
using System.Collections;
using System.Collections.Generic;
using System.Runtime.InteropServices;

namespace Microsoft.Office.Core
{
    public class COMAddIn
    {
        internal COMAddIn(string progId)
        {
            ProgId = progId;
        }

        public string ProgId { get; private set; }

        public bool Connect { get; set; }

        /// <summary>
        /// The object the add-in hands out to other programs.
        /// </summary>
        public object Object { get; set; }
    }

    public class COMAddIns : IEnumerable
    {
        private readonly List<COMAddIn> addIns = new List<COMAddIn>();

        public int Count
        {
            get { return addIns.Count; }
        }

        /// <summary>
        /// Finds an add-in by its ProgID or by its 1-based position.
        /// </summary>
        public COMAddIn Item(ref object Index)
        {
            string progId = Index as string;
            int position = progId == null ? Convert.ToInt32(Index) : 0;
            COMAddIn addIn = progId != null
                ? Find(progId)
                : position >= 1 && position <= addIns.Count ? addIns[position - 1] : null;
            if (addIn == null)
            {
                throw new COMException("The requested member of the collection does not exist.");
            }
            return addIn;
        }

        /// <summary>
        /// Stand-in host side: an add-in loaded in-process registers its object under its ProgID.
        /// </summary>
        public COMAddIn Add(string progId, object addInObject)
        {
            COMAddIn addIn = Find(progId);
            if (addIn == null)
            {
                addIn = new COMAddIn(progId);
                addIns.Add(addIn);
            }
            addIn.Object = addInObject;
            addIn.Connect = true;
            return addIn;
        }

        public IEnumerator GetEnumerator()
        {
            return addIns.GetEnumerator();
        }

        private COMAddIn Find(string progId)
        {
            return addIns.Find(a => string.Equals(a.ProgId, progId, StringComparison.OrdinalIgnoreCase));
        }
    }

    public enum MsoDocProperties
    {
        msoPropertyTypeNumber = 1,
        msoPropertyTypeBoolean = 2,
        msoPropertyTypeDate = 3,
        msoPropertyTypeString = 4,
        msoPropertyTypeFloat = 5
    }

    public class DocumentProperty
    {
        internal DocumentProperty(string name, MsoDocProperties type, object value)
        {
            Name = name;
            Type = type;
            Value = value;
        }

        public string Name { get; private set; }

        public MsoDocProperties Type { get; private set; }

        public object Value { get; set; }
    }

    public class DocumentProperties : IEnumerable
    {
        private readonly List<DocumentProperty> properties = new List<DocumentProperty>();

        public int Count
        {
            get { return properties.Count; }
        }

        /// <summary>
        /// A property by its name (case does not matter) or by its 1-based position.
        /// </summary>
        public DocumentProperty this[object Index]
        {
            get
            {
                string name = Index as string;
                int position = name == null ? Convert.ToInt32(Index) : 0;
                DocumentProperty property = name != null
                    ? properties.Find(p => string.Equals(p.Name, name, StringComparison.OrdinalIgnoreCase))
                    : position >= 1 && position <= properties.Count ? properties[position - 1] : null;
                if (property == null)
                {
                    throw new ArgumentException("Value does not fall within the expected range.", "Index");
                }
                return property;
            }
        }

        public DocumentProperty Add(string Name, bool LinkToContent, object Type, object Value, object LinkSource)
        {
            var property = new DocumentProperty(Name, (MsoDocProperties)Type, Value);
            properties.Add(property);
            return property;
        }

        public IEnumerator GetEnumerator()
        {
            return properties.GetEnumerator();
        }
    }
}
