using System;
using System.CodeDom.Compiler;
using System.Diagnostics;
using System.Xml.Serialization;
namespace GWA.Defs.Serialization.Wniosek86 {
[System.Xml.Serialization.XmlTypeAttribute(AnonymousType=true)]
[System.Xml.Serialization.XmlRootAttribute(Namespace="", IsNullable=false)]
[SerializableAttribute()]
[DebuggerStepThroughAttribute()]
[System.ComponentModel.DesignerCategoryAttribute("code")]
[GeneratedCodeAttribute("xsd", "2.0.50727.3038")]
public class CelSzczegolowy {
    
    private CelSzczegolowySytuacjeRyzykaSytuacja[] sytuacjeRyzykaField;
    
    private string valField;
    
    private string rodzajField;
    
    [XmlArrayAttribute(Form=System.Xml.Schema.XmlSchemaForm.Unqualified)]
    [XmlArrayItemAttribute("Sytuacja", typeof(CelSzczegolowySytuacjeRyzykaSytuacja), Form=System.Xml.Schema.XmlSchemaForm.Unqualified, IsNullable=false)]
    public CelSzczegolowySytuacjeRyzykaSytuacja[] SytuacjeRyzyka {
        get {
            return this.sytuacjeRyzykaField;
        }
        set {
            this.sytuacjeRyzykaField = value;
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
    
    [XmlAttributeAttribute()]
    public string rodzaj {
        get {
            return this.rodzajField;
        }
        set {
            this.rodzajField = value;
        }
    }
}
}
