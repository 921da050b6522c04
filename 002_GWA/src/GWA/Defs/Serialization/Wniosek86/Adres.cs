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
public class Adres {
    
    private AdresUlica[] ulicaField;
    
    private AdresNrDomu[] nrDomuField;
    
    private AdresNrLokalu[] nrLokaluField;
    
    private AdresMiejscowosc[] miejscowoscField;
    
    private AdresKodPocztowy[] kodPocztowyField;
    
    private AdresTelefon[] telefonField;
    
    private AdresFax[] faxField;
    
    private string valField;
    
    private string breakField;
    
    [XmlElementAttribute("Ulica", Form=System.Xml.Schema.XmlSchemaForm.Unqualified)]
    public AdresUlica[] Ulica {
        get {
            return this.ulicaField;
        }
        set {
            this.ulicaField = value;
        }
    }
    
    [XmlElementAttribute("NrDomu", Form=System.Xml.Schema.XmlSchemaForm.Unqualified)]
    public AdresNrDomu[] NrDomu {
        get {
            return this.nrDomuField;
        }
        set {
            this.nrDomuField = value;
        }
    }
    
    [XmlElementAttribute("NrLokalu", Form=System.Xml.Schema.XmlSchemaForm.Unqualified)]
    public AdresNrLokalu[] NrLokalu {
        get {
            return this.nrLokaluField;
        }
        set {
            this.nrLokaluField = value;
        }
    }
    
    [XmlElementAttribute("Miejscowosc", Form=System.Xml.Schema.XmlSchemaForm.Unqualified)]
    public AdresMiejscowosc[] Miejscowosc {
        get {
            return this.miejscowoscField;
        }
        set {
            this.miejscowoscField = value;
        }
    }
    
    [XmlElementAttribute("KodPocztowy", Form=System.Xml.Schema.XmlSchemaForm.Unqualified)]
    public AdresKodPocztowy[] KodPocztowy {
        get {
            return this.kodPocztowyField;
        }
        set {
            this.kodPocztowyField = value;
        }
    }
    
    [XmlElementAttribute("Telefon", Form=System.Xml.Schema.XmlSchemaForm.Unqualified)]
    public AdresTelefon[] Telefon {
        get {
            return this.telefonField;
        }
        set {
            this.telefonField = value;
        }
    }
    
    [XmlElementAttribute("Fax", Form=System.Xml.Schema.XmlSchemaForm.Unqualified)]
    public AdresFax[] Fax {
        get {
            return this.faxField;
        }
        set {
            this.faxField = value;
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
}
}
