using System;
using System.CodeDom.Compiler;
using System.Diagnostics;
using System.Xml.Serialization;
namespace GWA.Defs.Serialization.Wniosek86 {
[System.Xml.Serialization.XmlType(AnonymousType=true)]
[SerializableAttribute()]
[DebuggerStepThroughAttribute()]
[System.ComponentModel.DesignerCategoryAttribute("code")]
[GeneratedCodeAttribute("xsd", "2.0.50727.3038")]
public class CelProjektuSzczegolyCeluWartoscObecnaWskaznika {
    
    private K[] kField;
    
    private M[] mField;
    
    private O[] oField;
    
    [XmlElementAttribute("K")]
    public K[] K {
        get {
            return this.kField;
        }
        set {
            this.kField = value;
        }
    }
    
    [XmlElementAttribute("M")]
    public M[] M {
        get {
            return this.mField;
        }
        set {
            this.mField = value;
        }
    }
    
    [XmlElementAttribute("O")]
    public O[] O {
        get {
            return this.oField;
        }
        set {
            this.oField = value;
        }
    }
}
}
