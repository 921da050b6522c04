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
public class Kategoria {
    
    private Kategoria[] kategoria1Field;
    
    private Rok[] rokField;
    
    private Ogolem[] ogolemField;
    
    private Pozycja[] pozycjaField;
    
    private KategoriaKosztyPosrednie[] kosztyPosrednieField;
    
    private KategoriaCrossFinancing[] crossFinancingField;
    
    private KategoriaPomocPubliczna[] pomocPublicznaField;
    
    private KategoriaStawkaJednostkowa[] stawkaJednostkowaField;
    
    private KategoriaZadaniaZlecone[] zadaniaZleconeField;
    
    private KategoriaJednostkaMiary[] jednostkaMiaryField;

    private KategoriaRazem[] razemField;
    
    private Uzasadnienie[] uzasadnienieField;
    
    private string valField;
    
    private string breakField;
    
    private string descField;
    
    private string editField;
    
    private string helpField;
    
    private string addField;
    
    private string guidField;
    
    private string vField;
    
    private string sumowanieField;
    
    private string procField;
    
    private string kindField;
    
    private string applyToField;
    
    private string colorField;
    
    private string csvTypeField;
    
    private string numField;
    
    [XmlElementAttribute("Kategoria")]
    public Kategoria[] Kategoria1 {
        get {
            return this.kategoria1Field;
        }
        set {
            this.kategoria1Field = value;
        }
    }
    
    [XmlElementAttribute("Rok")]
    public Rok[] Rok {
        get {
            return this.rokField;
        }
        set {
            this.rokField = value;
        }
    }
    
    [XmlElementAttribute("Ogolem")]
    public Ogolem[] Ogolem {
        get {
            return this.ogolemField;
        }
        set {
            this.ogolemField = value;
        }
    }
    
    [XmlElementAttribute("Pozycja")]
    public Pozycja[] Pozycja {
        get {
            return this.pozycjaField;
        }
        set {
            this.pozycjaField = value;
        }
    }
    
    [XmlElementAttribute("KosztyPosrednie", Form=System.Xml.Schema.XmlSchemaForm.Unqualified)]
    public KategoriaKosztyPosrednie[] KosztyPosrednie {
        get {
            return this.kosztyPosrednieField;
        }
        set {
            this.kosztyPosrednieField = value;
        }
    }
    
    [XmlElementAttribute("CrossFinancing", Form=System.Xml.Schema.XmlSchemaForm.Unqualified)]
    public KategoriaCrossFinancing[] CrossFinancing {
        get {
            return this.crossFinancingField;
        }
        set {
            this.crossFinancingField = value;
        }
    }
    
    [XmlElementAttribute("PomocPubliczna", Form=System.Xml.Schema.XmlSchemaForm.Unqualified)]
    public KategoriaPomocPubliczna[] PomocPubliczna {
        get {
            return this.pomocPublicznaField;
        }
        set {
            this.pomocPublicznaField = value;
        }
    }
    
    [XmlElementAttribute("StawkaJednostkowa", Form=System.Xml.Schema.XmlSchemaForm.Unqualified)]
    public KategoriaStawkaJednostkowa[] StawkaJednostkowa {
        get {
            return this.stawkaJednostkowaField;
        }
        set {
            this.stawkaJednostkowaField = value;
        }
    }
    
    [XmlElementAttribute("ZadaniaZlecone", Form=System.Xml.Schema.XmlSchemaForm.Unqualified)]
    public KategoriaZadaniaZlecone[] ZadaniaZlecone {
        get {
            return this.zadaniaZleconeField;
        }
        set {
            this.zadaniaZleconeField = value;
        }
    }
    
    [XmlElementAttribute("JednostkaMiary", Form=System.Xml.Schema.XmlSchemaForm.Unqualified)]
    public KategoriaJednostkaMiary[] JednostkaMiary {
        get {
            return this.jednostkaMiaryField;
        }
        set {
            this.jednostkaMiaryField = value;
        }
    }
    
    [XmlElementAttribute("Razem", Form=System.Xml.Schema.XmlSchemaForm.Unqualified)]
    public KategoriaRazem[] Razem {
        get {
            return this.razemField;
        }
        set {
            this.razemField = value;
        }
    }
    
    [XmlElementAttribute("Uzasadnienie")]
    public Uzasadnienie[] Uzasadnienie {
        get {
            return this.uzasadnienieField;
        }
        set {
            this.uzasadnienieField = value;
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
    [XmlIgnoreAttribute()]
    public string @break {
        get {
            return this.breakField;
        }
        set {
            this.breakField = value;
        }
    }
    
    [XmlAttributeAttribute()]
    public string desc {
        get {
            return this.descField;
        }
        set {
            this.descField = value;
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
    public string help {
        get {
            return this.helpField;
        }
        set {
            this.helpField = value;
        }
    }
    
    [XmlAttributeAttribute()]
    public string add {
        get {
            return this.addField;
        }
        set {
            this.addField = value;
        }
    }
    
    [XmlAttributeAttribute()]
    public string guid {
        get {
            return this.guidField;
        }
        set {
            this.guidField = value;
        }
    }
    
    [XmlAttributeAttribute()]
    [XmlIgnoreAttribute()]
    public string v {
        get {
            return this.vField;
        }
        set {
            this.vField = value;
        }
    }
    
    [XmlAttributeAttribute()]
    public string sumowanie {
        get {
            return this.sumowanieField;
        }
        set {
            this.sumowanieField = value;
        }
    }
    
    [XmlAttributeAttribute()]
    public string proc {
        get {
            return this.procField;
        }
        set {
            this.procField = value;
        }
    }
    
    [XmlAttributeAttribute()]
    public string kind {
        get {
            return this.kindField;
        }
        set {
            this.kindField = value;
        }
    }
    
    [XmlAttributeAttribute()]
    public string applyTo {
        get {
            return this.applyToField;
        }
        set {
            this.applyToField = value;
        }
    }
    
    [XmlAttributeAttribute()]
    public string color {
        get {
            return this.colorField;
        }
        set {
            this.colorField = value;
        }
    }
    
    [XmlAttributeAttribute()]
    public string csvType {
        get {
            return this.csvTypeField;
        }
        set {
            this.csvTypeField = value;
        }
    }
    
    [XmlAttributeAttribute()]
    public string num {
        get {
            return this.numField;
        }
        set {
            this.numField = value;
        }
    }
}
}
