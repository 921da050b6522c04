using System;
using System.CodeDom.Compiler;
using System.Diagnostics;
using System.Xml.Serialization;
namespace GWA.Defs.Serialization.Wniosek86 {
[System.Xml.Serialization.XmlTypeAttribute(AnonymousType=true)]
[SerializableAttribute()]
[DebuggerStepThroughAttribute()]
[System.ComponentModel.DesignerCategoryAttribute("code")]
[GeneratedCodeAttribute("xsd", "2.0.50727.3038")]
public class CelSzczegolowySytuacjeRyzykaSytuacja {
    
    private CelSzczegolowySytuacjeRyzykaSytuacjaSposobIdentyfikacji[] sposobIdentyfikacjiField;
    
    private CelSzczegolowySytuacjeRyzykaSytuacjaZapobieganie[] zapobieganieField;
    
    private CelSzczegolowySytuacjeRyzykaSytuacjaMinimalizowanie[] minimalizowanieField;
    
    private string valField;
    
    [XmlElementAttribute("SposobIdentyfikacji", Form=System.Xml.Schema.XmlSchemaForm.Unqualified)]
    public CelSzczegolowySytuacjeRyzykaSytuacjaSposobIdentyfikacji[] SposobIdentyfikacji {
        get {
            return this.sposobIdentyfikacjiField;
        }
        set {
            this.sposobIdentyfikacjiField = value;
        }
    }
    
    [XmlElementAttribute("Zapobieganie", Form=System.Xml.Schema.XmlSchemaForm.Unqualified)]
    public CelSzczegolowySytuacjeRyzykaSytuacjaZapobieganie[] Zapobieganie {
        get {
            return this.zapobieganieField;
        }
        set {
            this.zapobieganieField = value;
        }
    }
    
    [XmlElementAttribute("Minimalizowanie", Form=System.Xml.Schema.XmlSchemaForm.Unqualified)]
    public CelSzczegolowySytuacjeRyzykaSytuacjaMinimalizowanie[] Minimalizowanie {
        get {
            return this.minimalizowanieField;
        }
        set {
            this.minimalizowanieField = value;
        }
    }
    
    [XmlAttributeAttribute()]
    public string val {
        get {
            return this.valField;
        }
        set {
            this.valField = value;
        }
    }
}
}
