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
public class AdresKodPocztowy {
    
    private AdresKodPocztowyFormatKodu[] formatKoduField;
    
    private string valField;
    
    [XmlElementAttribute("FormatKodu", Form=System.Xml.Schema.XmlSchemaForm.Unqualified)]
    public AdresKodPocztowyFormatKodu[] FormatKodu {
        get {
            return this.formatKoduField;
        }
        set {
            this.formatKoduField = value;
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
