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
public class CelSzczegolowySytuacjeRyzykaSytuacjaZapobieganie {
    
    private string valField;
    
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
