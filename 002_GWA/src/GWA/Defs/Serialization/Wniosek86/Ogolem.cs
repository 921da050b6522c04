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
public class Ogolem {
    
    private K[] kField;
    
    private M[] mField;
    
    private O[] oField;
    
    private string valField;
    
    private string breakField;
    
    private string readonlyField;
    
    private string editField;

    private string procentField;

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
    
    [XmlAttributeAttribute()]
    public string val {
        get {
            return this.valField;
        }
        set {
            this.valField = value;
        }
    }
    
    [XmlIgnoreAttribute()]
    [XmlAttributeAttribute()]
    public string @break {
        get {
            return this.breakField;
        }
        set {
            this.breakField = value;
        }
    }
    
    [XmlAttributeAttribute()]
    public string @readonly {
        get {
            return this.readonlyField;
        }
        set {
            this.readonlyField = value;
        }
    }
    
    [XmlAttributeAttribute()]
    public string edit {
        get {
            return this.editField;
        }
        set {
            this.editField = value;
        }
    }
    
    [XmlAttributeAttribute()]
    public string procent {
        get {
            return this.procentField;
        }
        set {
            this.procentField = value;
        }
    }
}
}
