[System.CodeDom.Compiler.GeneratedCodeAttribute("System.Xml.Xsl.XslCompiledTransform", "2.0.0.0")]
public static class Transform
{
  
  static System.Type[] ebTypes;
  
  private static System.Xml.XPath.XPathNavigator SyncToNavigator(System.Xml.XPath.XPathNavigator navigator, System.Xml.XPath.XPathNavigator source) {
    if (((navigator != null) 
                && navigator.MoveTo(source))) {
      return navigator;
    }
    return source.Clone();
  }
  
  private static void Execute(System.Xml.Xsl.Runtime.XmlQueryRuntime runtime) {
    Root(runtime);
  }
  
  private static void Root(System.Xml.Xsl.Runtime.XmlQueryRuntime runtime) {
    System.Xml.Xsl.Runtime.XmlQueryOutput output = runtime.Output;
    output.WriteStartRoot();
    ApplyTemplates(runtime, runtime.ExternalContext.DefaultDataSource);
    output.WriteEndRoot();
  }
  
  // Identity copy of the node, with templates applied to its attributes and content.
  private static void CopyNode(System.Xml.Xsl.Runtime.XmlQueryRuntime runtime, System.Xml.XPath.XPathNavigator input) {
    System.Xml.Xsl.Runtime.XmlQueryOutput output = runtime.Output;
    if (output.StartCopy(input)) {
      ApplyTemplatesToAttributesAndContent(runtime, input);
      output.EndCopy(input);
    }
  }
  
  private static void AddPostalCodeFormat(System.Xml.Xsl.Runtime.XmlQueryRuntime runtime, System.Xml.XPath.XPathNavigator input) {
    System.Xml.Xsl.Runtime.XmlQueryOutput output = runtime.Output;
    output.WriteStartElementLocalName("KodPocztowy");
    CopyValAttribute(runtime, output, input);
    output.StartElementContentUnchecked();
    output.WriteStartElementUnchecked("FormatKodu");
    WriteAttribute(output, "val", "T");
    output.StartElementContentUnchecked();
    output.WriteEndElementUnchecked("FormatKodu");
    output.WriteEndElement();
  }
  
  private static void AddMissingRazem(System.Xml.Xsl.Runtime.XmlQueryRuntime runtime, System.Xml.XPath.XPathNavigator input) {
    System.Xml.Xsl.Runtime.XmlQueryOutput output = runtime.Output;
    if (output.StartCopy(input)) {
      ApplyTemplatesToAttributesAndContent(runtime, input);
      output.WriteStartComment();
      output.WriteCommentString("Poprawka braku elementu Razem.");
      output.WriteEndComment();
      output.WriteStartElementLocalName("Razem");
      WriteAttribute(output, "val", "0.00");
      WriteAttribute(output, "edit", "1");
      output.WriteEndElement();
      output.EndCopy(input);
    }
  }
  
  private static void SetVersion(System.Xml.Xsl.Runtime.XmlQueryRuntime runtime) {
    System.Xml.Xsl.Runtime.XmlQueryOutput output = runtime.Output;
    output.WriteStartAttributeLocalName("val");
    output.WriteStringUnchecked("4.3");
    output.WriteEndAttribute();
  }
  
  private static void AddRegonNotApplicable(System.Xml.Xsl.Runtime.XmlQueryRuntime runtime, System.Xml.XPath.XPathNavigator input) {
    System.Xml.Xsl.Runtime.XmlQueryOutput output = runtime.Output;
    output.WriteStartElementLocalName("Regon");
    CopyValAttribute(runtime, output, input);
    output.StartElementContentUnchecked();
    output.WriteStartElementUnchecked("NieDotyczy");
    WriteAttribute(output, "val", "N");
    output.StartElementContentUnchecked();
    output.WriteEndElementUnchecked("NieDotyczy");
    output.WriteEndElement();
  }
  
  private static void AddEmailNotApplicable(System.Xml.Xsl.Runtime.XmlQueryRuntime runtime, System.Xml.XPath.XPathNavigator input) {
    System.Xml.Xsl.Runtime.XmlQueryOutput output = runtime.Output;
    output.WriteStartElementLocalName("AdresPocztyElektronicznej");
    CopyValAttribute(runtime, output, input);
    output.StartElementContentUnchecked();
    output.WriteStartElementUnchecked("NieDotyczy");
    WriteAttribute(output, "val", "N");
    output.StartElementContentUnchecked();
    output.WriteEndElementUnchecked("NieDotyczy");
    output.WriteEndElement();
  }
  
  private static void AddPartnerFlag(System.Xml.Xsl.Runtime.XmlQueryRuntime runtime, System.Xml.XPath.XPathNavigator input) {
    System.Xml.Xsl.Runtime.XmlQueryOutput output = runtime.Output;
    output.WriteStartElementLocalName("CzyPartnerzy");
    CopyValAttribute(runtime, output, input);
    WriteAttribute(output, "v", "");
    output.WriteEndElement();
  }
  
  private static void SplitSmallAndMediumEmployment(System.Xml.Xsl.Runtime.XmlQueryRuntime runtime) {
    System.Xml.Xsl.Runtime.XmlQueryOutput output = runtime.Output;
    output.WriteStartElementLocalName("WTymZatrudnieniWMalychPrzedsiebiorstwach");
    WriteAttribute(output, "val", "0");
    output.WriteEndElement();
    output.WriteStartElementLocalName("WTymZatrudnieniWSrednichPrzedsiebiorstwach");
    WriteAttribute(output, "val", "0");
    output.WriteEndElement();
  }
  
  private static void AddPublicAndNgoEmployment(System.Xml.Xsl.Runtime.XmlQueryRuntime runtime, System.Xml.XPath.XPathNavigator input) {
    System.Xml.Xsl.Runtime.XmlQueryOutput output = runtime.Output;
    output.WriteStartElementLocalName("WTymZatrudnieniWDuzychPrzedsiebiorstwach");
    CopyValAttribute(runtime, output, input);
    output.WriteEndElement();
    output.WriteStartElementLocalName("WTymZatrudnieniWAdministracjiPublicznej");
    WriteAttribute(output, "val", "0");
    output.WriteEndElement();
    output.WriteStartElementLocalName("WTymZatrudnieniWOrganizacjachPozarzadowych");
    WriteAttribute(output, "val", "0");
    output.WriteEndElement();
  }
  
  private static void AddRuralPersons(System.Xml.Xsl.Runtime.XmlQueryRuntime runtime, System.Xml.XPath.XPathNavigator input) {
    System.Xml.Xsl.Runtime.XmlQueryOutput output = runtime.Output;
    output.WriteStartElementLocalName("WTymOsobyNiepelnosprawne");
    CopyValAttribute(runtime, output, input);
    output.WriteEndElement();
    output.WriteStartElementLocalName("WTymOsobyZTerenowWiejskich");
    WriteAttribute(output, "val", "0");
    output.WriteEndElement();
  }
  
  private static void RenameFlatRateCategory(System.Xml.Xsl.Runtime.XmlQueryRuntime runtime) {
    System.Xml.Xsl.Runtime.XmlQueryOutput output = runtime.Output;
    output.WriteStartElementLocalName("Kategoria");
    WriteAttribute(output, "val", "rozliczane ryczałtem 4.1.2/(4.1.1-4.1.3)");
    WriteAttribute(output, "break", "1");
    output.WriteEndElement();
  }
  
  private static void RenameIndirectCostsCategory(System.Xml.Xsl.Runtime.XmlQueryRuntime runtime) {
    System.Xml.Xsl.Runtime.XmlQueryOutput output = runtime.Output;
    output.WriteStartElementLocalName("Kategoria");
    WriteAttribute(output, "val", "Koszty pośrednie rozliczane ryczałtem");
    WriteAttribute(output, "break", "1");
    output.WriteEndElement();
  }
  
  private static void AddTransnationalPercentCategories(System.Xml.Xsl.Runtime.XmlQueryRuntime runtime) {
    System.Xml.Xsl.Runtime.XmlQueryOutput output = runtime.Output;
    output.WriteStartElementLocalName("Kategoria");
    WriteAttribute(output, "add", "-1");
    WriteAttribute(output, "proc", "1");
    output.StartElementContentUnchecked();
    output.WriteStartElementUnchecked("Kategoria");
    WriteAttribute(output, "val", "jako % wartości projektu ogółem (4.1.3/4.1)");
    WriteAttribute(output, "break", "1");
    output.StartElementContentUnchecked();
    output.WriteEndElementUnchecked("Kategoria");
    output.WriteStartElementUnchecked("Rok");
    WriteAttribute(output, "val", "0");
    WriteAttribute(output, "readonly", "1");
    WriteAttribute(output, "procent", "1");
    output.StartElementContentUnchecked();
    output.WriteEndElementUnchecked("Rok");
    output.WriteStartElementUnchecked("Ogolem");
    WriteAttribute(output, "val", "0");
    WriteAttribute(output, "readonly", "1");
    WriteAttribute(output, "procent", "1");
    output.StartElementContentUnchecked();
    output.WriteEndElementUnchecked("Ogolem");
    output.WriteStartElementUnchecked("Pozycja");
    WriteAttribute(output, "val", "");
    output.StartElementContentUnchecked();
    output.WriteEndElementUnchecked("Pozycja");
    output.WriteEndElement();
    output.WriteStartElementLocalName("Kategoria");
    WriteAttribute(output, "add", "0");
    output.StartElementContentUnchecked();
    output.WriteStartElementUnchecked("Kategoria");
    WriteAttribute(output, "val", "4.1.4 Współpraca ponadnarodowa w kosztach ogółem");
    WriteAttribute(output, "break", "1");
    output.StartElementContentUnchecked();
    output.WriteEndElementUnchecked("Kategoria");
    output.WriteStartElementUnchecked("Rok");
    WriteAttribute(output, "val", "0");
    WriteAttribute(output, "readonly", "1");
    output.StartElementContentUnchecked();
    output.WriteEndElementUnchecked("Rok");
    output.WriteStartElementUnchecked("Ogolem");
    WriteAttribute(output, "val", "0");
    WriteAttribute(output, "readonly", "1");
    output.StartElementContentUnchecked();
    output.WriteEndElementUnchecked("Ogolem");
    output.WriteStartElementUnchecked("Pozycja");
    WriteAttribute(output, "val", "");
    output.StartElementContentUnchecked();
    output.WriteEndElementUnchecked("Pozycja");
    output.WriteEndElement();
    output.WriteStartElementLocalName("Kategoria");
    WriteAttribute(output, "add", "-1");
    WriteAttribute(output, "proc", "1");
    output.StartElementContentUnchecked();
    output.WriteStartElementUnchecked("Kategoria");
    WriteAttribute(output, "val", "jako % wartości projektu ogółem (4.1.4/4.1)");
    WriteAttribute(output, "break", "1");
    output.StartElementContentUnchecked();
    output.WriteEndElementUnchecked("Kategoria");
    output.WriteStartElementUnchecked("Rok");
    WriteAttribute(output, "val", "0");
    WriteAttribute(output, "readonly", "1");
    WriteAttribute(output, "procent", "1");
    output.StartElementContentUnchecked();
    output.WriteEndElementUnchecked("Rok");
    output.WriteStartElementUnchecked("Ogolem");
    WriteAttribute(output, "val", "0");
    WriteAttribute(output, "readonly", "1");
    WriteAttribute(output, "procent", "1");
    output.StartElementContentUnchecked();
    output.WriteEndElementUnchecked("Ogolem");
    output.WriteStartElementUnchecked("Pozycja");
    WriteAttribute(output, "val", "");
    output.StartElementContentUnchecked();
    output.WriteEndElementUnchecked("Pozycja");
    output.WriteEndElement();
  }
  
  private static void AddTransnationalCrossFinancingCategories(System.Xml.Xsl.Runtime.XmlQueryRuntime runtime) {
    System.Xml.Xsl.Runtime.XmlQueryOutput output = runtime.Output;
    output.WriteStartElementLocalName("Kategoria");
    WriteAttribute(output, "add", "0");
    WriteAttribute(output, "break", "1");
    WriteAttribute(output, "color", "3");
    WriteAttribute(output, "csvType", "7");
    output.StartElementContentUnchecked();
    output.WriteStartElementUnchecked("Kategoria");
    WriteAttribute(output, "val", " ");
    WriteAttribute(output, "break", "1");
    WriteAttribute(output, "applyTo", "Cross-financing w Kosztach ogółem (4.1.3)");
    output.StartElementContentUnchecked();
    output.WriteEndElementUnchecked("Kategoria");
    output.WriteStartElementUnchecked("Rok");
    output.StartElementContentUnchecked();
    output.WriteStartElementUnchecked("Suma");
    WriteAttribute(output, "val", "0");
    WriteAttribute(output, "edit", "1");
    WriteAttribute(output, "readonly", "1");
    output.StartElementContentUnchecked();
    output.WriteEndElementUnchecked("Suma");
    output.WriteEndElementUnchecked("Rok");
    output.WriteStartElementUnchecked("Razem");
    WriteAttribute(output, "val", "0");
    WriteAttribute(output, "edit", "1");
    output.StartElementContentUnchecked();
    output.WriteEndElementUnchecked("Razem");
    output.WriteStartElementUnchecked("Pozycja");
    WriteAttribute(output, "val", "");
    output.StartElementContentUnchecked();
    output.WriteEndElementUnchecked("Pozycja");
    output.WriteEndElement();
    output.WriteStartElementLocalName("Kategoria");
    WriteAttribute(output, "add", "0");
    WriteAttribute(output, "break", "1");
    WriteAttribute(output, "color", "2");
    WriteAttribute(output, "csvType", "5");
    output.StartElementContentUnchecked();
    output.WriteStartElementUnchecked("Kategoria");
    WriteAttribute(output, "val", "Współpraca ponadnarodowa w Kosztach ogółem (4.1.4)");
    WriteAttribute(output, "break", "1");
    output.StartElementContentUnchecked();
    output.WriteEndElementUnchecked("Kategoria");
    output.WriteStartElementUnchecked("Rok");
    output.StartElementContentUnchecked();
    output.WriteStartElementUnchecked("Suma");
    WriteAttribute(output, "val", "0.00");
    WriteAttribute(output, "edit", "1");
    WriteAttribute(output, "readonly", "1");
    output.StartElementContentUnchecked();
    output.WriteEndElementUnchecked("Suma");
    output.WriteEndElementUnchecked("Rok");
    output.WriteStartElementUnchecked("Razem");
    WriteAttribute(output, "val", "0.00");
    WriteAttribute(output, "edit", "1");
    WriteAttribute(output, "readonly", "1");
    output.StartElementContentUnchecked();
    output.WriteEndElementUnchecked("Razem");
    output.WriteStartElementUnchecked("Pozycja");
    WriteAttribute(output, "val", "");
    output.StartElementContentUnchecked();
    output.WriteEndElementUnchecked("Pozycja");
    output.WriteEndElement();
    output.WriteStartElementLocalName("Kategoria");
    WriteAttribute(output, "add", "0");
    WriteAttribute(output, "break", "1");
    WriteAttribute(output, "color", "3");
    WriteAttribute(output, "csvType", "7");
    output.StartElementContentUnchecked();
    output.WriteStartElementUnchecked("Kategoria");
    WriteAttribute(output, "val", " ");
    WriteAttribute(output, "break", "1");
    WriteAttribute(output, "applyTo", "Współpraca ponadnarodowa w Kosztach ogółem (4.1.4)");
    output.StartElementContentUnchecked();
    output.WriteEndElementUnchecked("Kategoria");
    output.WriteStartElementUnchecked("Rok");
    output.StartElementContentUnchecked();
    output.WriteStartElementUnchecked("Suma");
    WriteAttribute(output, "val", "0");
    WriteAttribute(output, "edit", "1");
    WriteAttribute(output, "readonly", "1");
    output.StartElementContentUnchecked();
    output.WriteEndElementUnchecked("Suma");
    output.WriteEndElementUnchecked("Rok");
    output.WriteStartElementUnchecked("Razem");
    WriteAttribute(output, "val", "0");
    WriteAttribute(output, "edit", "1");
    output.StartElementContentUnchecked();
    output.WriteEndElementUnchecked("Razem");
    output.WriteStartElementUnchecked("Pozycja");
    WriteAttribute(output, "val", "");
    output.StartElementContentUnchecked();
    output.WriteEndElementUnchecked("Pozycja");
    output.WriteEndElement();
  }
  
  private static void ApplyTemplates(System.Xml.Xsl.Runtime.XmlQueryRuntime runtime, System.Xml.XPath.XPathNavigator input) {
    System.Xml.Xsl.Runtime.XmlQueryOutput output = runtime.Output;
    System.Xml.XPath.XPathNavigator navigator = null;
    int priority;
    if ((input.NodeType == System.Xml.XPath.XPathNodeType.Element)) {
      if (runtime.IsQNameEqual(input, 5, 1)) {
        navigator = SyncToNavigator(navigator, input);
        priority = (MoveToParentElement(runtime, navigator, 6) && ParentMatches(runtime, navigator, 0)) ? 19 : -1;
      }
      else if (runtime.IsQNameEqual(input, 7, 1)) {
        navigator = SyncToNavigator(navigator, input);
        priority = (MoveToParentElement(runtime, navigator, 6) && ParentMatches(runtime, navigator, 0)) ? 18 : -1;
      }
      else if (runtime.IsQNameEqual(input, 8, 1)) {
        navigator = SyncToNavigator(navigator, input);
        priority = (MoveToParentElement(runtime, navigator, 6) && ParentMatches(runtime, navigator, 0)) ? 17 : -1;
      }
      else if (runtime.IsQNameEqual(input, 9, 1)) {
        navigator = SyncToNavigator(navigator, input);
        priority = (MoveToParentElement(runtime, navigator, 10) && ParentMatches(runtime, navigator, 0)) ? 16 : -1;
      }
      else if (runtime.IsQNameEqual(input, 11, 1)) {
        navigator = SyncToNavigator(navigator, input);
        priority = (MoveToParentElement(runtime, navigator, 12) 
                    && MoveToParentElement(runtime, navigator, 10) 
                    && ParentMatches(runtime, navigator, 0)) ? 15 : -1;
      }
      else if (runtime.IsQNameEqual(input, 13, 1)) {
        navigator = SyncToNavigator(navigator, input);
        priority = (MoveToParentElement(runtime, navigator, 10) && ParentMatches(runtime, navigator, 0)) ? 14 : -1;
      }
      else if (runtime.IsQNameEqual(input, 14, 1)) {
        navigator = SyncToNavigator(navigator, input);
        priority = (MoveToParentElement(runtime, navigator, 10) && ParentMatches(runtime, navigator, 0)) ? 11 : -1;
      }
      else if (runtime.IsQNameEqual(input, 15, 1)) {
        navigator = SyncToNavigator(navigator, input);
        priority = (MoveToParentElement(runtime, navigator, 10) && ParentMatches(runtime, navigator, 0)) ? 10 : -1;
      }
      else if (runtime.IsQNameEqual(input, 16, 1)) {
        navigator = SyncToNavigator(navigator, input);
        priority = (MoveToParentElement(runtime, navigator, 10) && ParentMatches(runtime, navigator, 0)) ? 9 : -1;
      }
      else if (runtime.IsQNameEqual(input, 17, 1)) {
        navigator = SyncToNavigator(navigator, input);
        priority = (MoveToParentElement(runtime, navigator, 18) && ParentMatches(runtime, navigator, 0)) ? 8 : -1;
      }
      else if (runtime.IsQNameEqual(input, 19, 1)) {
        navigator = SyncToNavigator(navigator, input);
        priority = (MoveToParentElement(runtime, navigator, 10) && ParentMatches(runtime, navigator, 0)) ? 7 : -1;
      }
      else if (runtime.IsQNameEqual(input, 20, 1)) {
        navigator = SyncToNavigator(navigator, input);
        priority = (MoveToParentElement(runtime, navigator, 10) && ParentMatches(runtime, navigator, 0)) ? 6 : -1;
      }
      else if (runtime.IsQNameEqual(input, 21, 1)) {
        priority = -1;
        navigator = SyncToNavigator(navigator, input);
        if (navigator.MoveToAttribute(runtime.GetAtomizedName(22), runtime.GetAtomizedName(1))) {
          navigator = SyncToNavigator(navigator, input);
          if (MoveToParentElement(runtime, navigator, 23) 
                    && MoveToParentElement(runtime, navigator, 24) 
                    && MoveToParentElement(runtime, navigator, 25) 
                    && ParentMatches(runtime, navigator, 0)) {
            priority = 5;
          }
        }
      }
      else if (runtime.IsQNameEqual(input, 26, 1)) {
        priority = -1;
        navigator = SyncToNavigator(navigator, input);
        if (navigator.MoveToAttribute(runtime.GetAtomizedName(27), runtime.GetAtomizedName(1)) 
                    && string.Equals(navigator.Value, "7")) {
          navigator = SyncToNavigator(navigator, input);
          if (MoveToParentElement(runtime, navigator, 28) && ParentMatches(runtime, navigator, 0)) {
            priority = 23;
          }
        }
        if (priority < 0 
                    && HasChildElement(runtime, input, 26, "jako % wartości projektu ogółem (4.1.3/4.1)")) {
          navigator = SyncToNavigator(navigator, input);
          if (MoveToParentElement(runtime, navigator, 29) 
                    && MoveToParentElement(runtime, navigator, 30) 
                    && ParentMatches(runtime, navigator, 0)) {
            priority = 22;
          }
        }
        if (priority < 0) {
          navigator = SyncToNavigator(navigator, input);
          if (MoveToParentElement(runtime, navigator, 26) 
                    && HasChildElement(runtime, navigator, 26, "koszty pośrednie jako % kosztów bezpośrednich") 
                    && MoveToParentElement(runtime, navigator, 28) 
                    && ParentMatches(runtime, navigator, 0)) {
            priority = 21;
          }
        }
        if (priority < 0) {
          navigator = SyncToNavigator(navigator, input);
          if (MoveToParentElement(runtime, navigator, 26) 
                    && HasChildElement(runtime, navigator, 26, "jako % kosztów bezpośrednich (4.1.2/4.1.1)") 
                    && MoveToParentElement(runtime, navigator, 29) 
                    && MoveToParentElement(runtime, navigator, 30) 
                    && ParentMatches(runtime, navigator, 0)) {
            priority = 20;
          }
        }
        if (priority < 0 
                    && HasChildElement(runtime, input, 26, "w tym objęte pomocą publiczną") 
                    && !HasChildElement(runtime, input, 31, null)) {
          navigator = SyncToNavigator(navigator, input);
          if (MoveToParentElement(runtime, navigator, 28) && ParentMatches(runtime, navigator, 0)) {
            priority = 12;
          }
        }
        if (priority < 0 
                    && HasChildElement(runtime, input, 26, "w tym koszty personelu")) {
          navigator = SyncToNavigator(navigator, input);
          if (MoveToParentElement(runtime, navigator, 29) 
                    && MoveToParentElement(runtime, navigator, 30) 
                    && ParentMatches(runtime, navigator, 0)) {
            priority = 4;
          }
        }
      }
      else if (runtime.IsQNameEqual(input, 32, 1)) {
        navigator = SyncToNavigator(navigator, input);
        priority = (MoveToParentElement(runtime, navigator, 33) 
                    && MoveToParentElement(runtime, navigator, 18) 
                    && MoveToParentElement(runtime, navigator, 0) 
                    && ParentMatches(runtime, navigator, 3)) ? 3 : -1;
      }
      else if (runtime.IsQNameEqual(input, 35, 1)) {
        navigator = SyncToNavigator(navigator, input);
        priority = (MoveToParentElement(runtime, navigator, 33) 
                    && MoveToParentElement(runtime, navigator, 18) 
                    && MoveToParentElement(runtime, navigator, 0) 
                    && ParentMatches(runtime, navigator, 3)) ? 2 : -1;
      }
      else {
        priority = -1;
      }
    }
    else if ((input.NodeType == System.Xml.XPath.XPathNodeType.Attribute)) {
      if (runtime.IsQNameEqual(input, 4, 1)) {
        navigator = SyncToNavigator(navigator, input);
        priority = (MoveToParentElement(runtime, navigator, 36) && ParentMatches(runtime, navigator, 0)) ? 13 : 1;
      }
      else {
        priority = 1;
      }
    }
    else {
      priority = -1;
    }
    if (priority <= 0) {
      priority = (((1 << (int)input.NodeType) & 13) != 0) ? -1 : 0;
    }
    switch (priority) {
      case 0:
      CopyNode(runtime, input);
      break;
      case 1:
      CopyNode(runtime, input);
      break;
      // Matching nodes are dropped from the output.
      case 2:
      case 3:
      case 4:
      case 5:
      case 6:
      case 7:
      case 8:
      case 9:
      case 10:
      break;
      case 11:
      AddPostalCodeFormat(runtime, input);
      break;
      case 12:
      AddMissingRazem(runtime, input);
      break;
      case 13:
      SetVersion(runtime);
      break;
      case 14:
      AddRegonNotApplicable(runtime, input);
      break;
      case 15:
      AddEmailNotApplicable(runtime, input);
      break;
      case 16:
      AddPartnerFlag(runtime, input);
      break;
      case 17:
      SplitSmallAndMediumEmployment(runtime);
      break;
      case 18:
      AddPublicAndNgoEmployment(runtime, input);
      break;
      case 19:
      AddRuralPersons(runtime, input);
      break;
      case 20:
      RenameFlatRateCategory(runtime);
      break;
      case 21:
      RenameIndirectCostsCategory(runtime);
      break;
      case 22:
      AddTransnationalPercentCategories(runtime);
      break;
      case 23:
      AddTransnationalCrossFinancingCategories(runtime);
      break;
      default:
      // Built-in rules: root and element nodes apply templates to their children,
      // attribute, text and whitespace nodes copy their value.
      if ((((1 << (int)input.NodeType) & 508) == 0)) {
        System.Xml.Xsl.Runtime.ContentIterator children = default(System.Xml.Xsl.Runtime.ContentIterator);
        children.Create(input);
        while (children.MoveNext()) {
          ApplyTemplates(runtime, children.Current);
        }
      }
      else if ((((1 << (int)input.NodeType) & 395) == 0)) {
        output.WriteString(input.Value);
      }
      break;
    }
  }
  
  // Applies templates to the attributes and then the content of the node, in document order.
  private static void ApplyTemplatesToAttributesAndContent(System.Xml.Xsl.Runtime.XmlQueryRuntime runtime, System.Xml.XPath.XPathNavigator input) {
    System.Xml.Xsl.Runtime.UnionIterator union = default(System.Xml.Xsl.Runtime.UnionIterator);
    System.Xml.Xsl.Runtime.AttributeIterator attributes = default(System.Xml.Xsl.Runtime.AttributeIterator);
    System.Xml.Xsl.Runtime.ContentIterator content = default(System.Xml.Xsl.Runtime.ContentIterator);
    union.Create(runtime);
    attributes.Create(input);
    System.Xml.XPath.XPathNavigator next = attributes.MoveNext() ? attributes.Current : null;
    while (true) {
      System.Xml.Xsl.Runtime.SetIteratorResult result = union.MoveNext(next);
      if (result == System.Xml.Xsl.Runtime.SetIteratorResult.NoMoreNodes) {
        break;
      }
      switch (result) {
        case System.Xml.Xsl.Runtime.SetIteratorResult.InitRightIterator:
        content.Create(input);
        next = content.MoveNext() ? content.Current : null;
        break;
        case System.Xml.Xsl.Runtime.SetIteratorResult.NeedLeftNode:
        next = attributes.MoveNext() ? attributes.Current : null;
        break;
        case System.Xml.Xsl.Runtime.SetIteratorResult.NeedRightNode:
        next = content.MoveNext() ? content.Current : null;
        break;
        default:
        ApplyTemplates(runtime, union.Current);
        next = null;
        break;
      }
    }
  }
  
  private static bool MoveToParentElement(System.Xml.Xsl.Runtime.XmlQueryRuntime runtime, System.Xml.XPath.XPathNavigator navigator, int nameIndex) {
    return navigator.MoveToParent() 
                && navigator.NodeType == System.Xml.XPath.XPathNodeType.Element 
                && runtime.IsQNameEqual(navigator, nameIndex, 1);
  }
  
  private static bool ParentMatches(System.Xml.Xsl.Runtime.XmlQueryRuntime runtime, System.Xml.XPath.XPathNavigator navigator, int filterIndex) {
    System.Xml.Xsl.Runtime.ParentIterator parent = default(System.Xml.Xsl.Runtime.ParentIterator);
    parent.Create(navigator, runtime.GetNameFilter(filterIndex));
    return parent.MoveNext();
  }
  
  // With a null value any child of that name counts, otherwise only one whose val attribute equals it.
  private static bool HasChildElement(System.Xml.Xsl.Runtime.XmlQueryRuntime runtime, System.Xml.XPath.XPathNavigator element, int nameIndex, string value) {
    System.Xml.Xsl.Runtime.ElementContentIterator children = default(System.Xml.Xsl.Runtime.ElementContentIterator);
    System.Xml.XPath.XPathNavigator child = null;
    children.Create(element, runtime.GetAtomizedName(nameIndex), runtime.GetAtomizedName(1));
    while (children.MoveNext()) {
      if (value == null) {
        return true;
      }
      child = SyncToNavigator(child, children.Current);
      if (child.MoveToAttribute(runtime.GetAtomizedName(4), runtime.GetAtomizedName(1)) 
                && string.Equals(child.Value, value)) {
        return true;
      }
    }
    return false;
  }
  
  private static void CopyValAttribute(System.Xml.Xsl.Runtime.XmlQueryRuntime runtime, System.Xml.Xsl.Runtime.XmlQueryOutput output, System.Xml.XPath.XPathNavigator input) {
    System.Xml.XPath.XPathNavigator navigator = SyncToNavigator(null, input);
    WriteAttribute(output, "val", (navigator.MoveToAttribute(runtime.GetAtomizedName(4), runtime.GetAtomizedName(1)) ? navigator.Value : ""));
  }
  
  private static void WriteAttribute(System.Xml.Xsl.Runtime.XmlQueryOutput output, string name, string value) {
    output.WriteStartAttributeUnchecked(name);
    output.WriteStringUnchecked(value);
    output.WriteEndAttributeUnchecked();
  }
  
  private static System.Collections.Generic.IList<System.Xml.XPath.XPathNavigator> Wniosek(System.Xml.Xsl.Runtime.XmlQueryRuntime runtime) {
    if (!runtime.IsGlobalComputed(0)) {
      runtime.SetGlobalValue(0, CollectDescendants(runtime, 0));
    }
    return ((System.Collections.Generic.IList<System.Xml.XPath.XPathNavigator>)(runtime.GetGlobalValue(0)));
  }
  
  private static System.Collections.Generic.IList<System.Xml.XPath.XPathNavigator> Slowniki(System.Xml.Xsl.Runtime.XmlQueryRuntime runtime) {
    if (!runtime.IsGlobalComputed(1)) {
      runtime.SetGlobalValue(1, CollectDescendants(runtime, 1));
    }
    return ((System.Collections.Generic.IList<System.Xml.XPath.XPathNavigator>)(runtime.GetGlobalValue(1)));
  }
  
  private static System.Collections.Generic.IList<System.Xml.XPath.XPathNavigator> SlownikiOld(System.Xml.Xsl.Runtime.XmlQueryRuntime runtime) {
    if (!runtime.IsGlobalComputed(2)) {
      runtime.SetGlobalValue(2, CollectDescendants(runtime, 2));
    }
    return ((System.Collections.Generic.IList<System.Xml.XPath.XPathNavigator>)(runtime.GetGlobalValue(2)));
  }
  
  private static System.Xml.Xsl.Runtime.XmlQueryNodeSequence CollectDescendants(System.Xml.Xsl.Runtime.XmlQueryRuntime runtime, int filterIndex) {
    System.Xml.Xsl.Runtime.XmlQueryNodeSequence sequence = System.Xml.Xsl.Runtime.XmlQueryNodeSequence.CreateOrReuse(null);
    System.Xml.Xsl.Runtime.DescendantIterator descendants = default(System.Xml.Xsl.Runtime.DescendantIterator);
    System.Xml.XPath.XPathNavigator root = SyncToNavigator(null, runtime.ExternalContext.DefaultDataSource);
    root.MoveToRoot();
    descendants.Create(root, runtime.GetNameFilter(filterIndex), false);
    while (descendants.MoveNext()) {
      sequence.AddClone(descendants.Current);
    }
    return sequence;
  }
  
  private static object staticData = new byte[] {
        0,
        233,
        253,
        0,
        0,
        0,
        0,
        1,
        2,
        13,
        10,
        1,
        1,
        2,
        32,
        32,
        0,
        0,
        0,
        1,
        0,
        0,
        0,
        0,
        0,
        1,
        1,
        8,
        116,
        101,
        120,
        116,
        47,
        120,
        109,
        108,
        0,
        0,
        0,
        1,
        1,
        0,
        0,
        0,
        0,
        37,
        0,
        0,
        0,
        7,
        87,
        110,
        105,
        111,
        115,
        101,
        107,
        0,
        8,
        83,
        108,
        111,
        119,
        110,
        105,
        107,
        105,
        11,
        83,
        108,
        111,
        119,
        110,
        105,
        107,
        105,
        79,
        108,
        100,
        3,
        118,
        97,
        108,
        24,
        87,
        84,
        121,
        109,
        79,
        115,
        111,
        98,
        121,
        78,
        105,
        101,
        112,
        101,
        108,
        110,
        111,
        115,
        112,
        114,
        97,
        119,
        110,
        101,
        20,
        75,
        108,
        97,
        115,
        121,
        102,
        105,
        107,
        97,
        99,
        106,
        97,
        80,
        114,
        111,
        106,
        101,
        107,
        116,
        117,
        40,
        87,
        84,
        121,
        109,
        90,
        97,
        116,
        114,
        117,
        100,
        110,
        105,
        101,
        110,
        105,
        87,
        68,
        117,
        122,
        121,
        99,
        104,
        80,
        114,
        122,
        101,
        100,
        115,
        105,
        101,
        98,
        105,
        111,
        114,
        115,
        116,
        119,
        97,
        99,
        104,
        49,
        87,
        84,
        121,
        109,
        90,
        97,
        116,
        114,
        117,
        100,
        110,
        105,
        101,
        110,
        105,
        87,
        77,
        97,
        108,
        121,
        99,
        104,
        73,
        83,
        114,
        101,
        100,
        110,
        105,
        99,
        104,
        80,
        114,
        122,
        101,
        100,
        115,
        105,
        101,
        98,
        105,
        111,
        114,
        115,
        116,
        119,
        97,
        99,
        104,
        12,
        67,
        122,
        121,
        80,
        97,
        114,
        116,
        110,
        101,
        114,
        122,
        121,
        11,
        66,
        101,
        110,
        101,
        102,
        105,
        99,
        106,
        101,
        110,
        116,
        25,
        65,
        100,
        114,
        101,
        115,
        80,
        111,
        99,
        122,
        116,
        121,
        69,
        108,
        101,
        107,
        116,
        114,
        111,
        110,
        105,
        99,
        122,
        110,
        101,
        106,
        16,
        79,
        115,
        111,
        98,
        97,
        68,
        111,
        75,
        111,
        110,
        116,
        97,
        107,
        116,
        111,
        119,
        5,
        82,
        101,
        103,
        111,
        110,
        11,
        75,
        111,
        100,
        80,
        111,
        99,
        122,
        116,
        111,
        119,
        121,
        5,
        78,
        97,
        122,
        119,
        97,
        11,
        70,
        111,
        114,
        109,
        97,
        80,
        114,
        97,
        119,
        110,
        97,
        24,
        79,
        98,
        115,
        122,
        97,
        114,
        82,
        101,
        97,
        108,
        105,
        122,
        97,
        99,
        106,
        105,
        80,
        114,
        111,
        106,
        101,
        107,
        116,
        117,
        12,
        68,
        97,
        110,
        101,
        80,
        114,
        111,
        106,
        101,
        107,
        116,
        117,
        3,
        78,
        73,
        80,
        13,
        65,
        100,
        114,
        101,
        115,
        83,
        105,
        101,
        100,
        122,
        105,
        98,
        121,
        4,
        69,
        116,
        97,
        112,
        12,
        103,
        117,
        105,
        100,
        80,
        101,
        114,
        115,
        111,
        110,
        101,
        108,
        16,
        69,
        116,
        97,
        112,
        72,
        97,
        114,
        109,
        111,
        110,
        111,
        103,
        114,
        97,
        109,
        117,
        11,
        72,
        97,
        114,
        109,
        111,
        110,
        111,
        103,
        114,
        97,
        109,
        29,
        72,
        97,
        114,
        109,
        111,
        110,
        111,
        103,
        114,
        97,
        109,
        82,
        101,
        97,
        108,
        105,
        122,
        97,
        99,
        106,
        105,
        80,
        114,
        111,
        106,
        101,
        107,
        116,
        117,
        9,
        75,
        97,
        116,
        101,
        103,
        111,
        114,
        105,
        97,
        7,
        99,
        115,
        118,
        84,
        121,
        112,
        101,
        25,
        83,
        122,
        99,
        122,
        101,
        103,
        111,
        108,
        111,
        119,
        121,
        66,
        117,
        100,
        122,
        101,
        116,
        80,
        114,
        111,
        106,
        101,
        107,
        116,
        117,
        16,
        75,
        97,
        116,
        101,
        103,
        111,
        114,
        105,
        97,
        87,
        121,
        100,
        97,
        116,
        107,
        117,
        14,
        66,
        117,
        100,
        122,
        101,
        116,
        80,
        114,
        111,
        106,
        101,
        107,
        116,
        117,
        5,
        82,
        97,
        122,
        101,
        109,
        10,
        76,
        97,
        115,
        116,
        68,
        97,
        116,
        97,
        79,
        100,
        23,
        79,
        107,
        114,
        101,
        115,
        82,
        101,
        97,
        108,
        105,
        122,
        97,
        99,
        106,
        105,
        80,
        114,
        111,
        106,
        101,
        107,
        116,
        117,
        4,
        115,
        107,
        105,
        112,
        10,
        76,
        97,
        115,
        116,
        68,
        97,
        116,
        97,
        68,
        111,
        11,
        78,
        117,
        109,
        101,
        114,
        87,
        101,
        114,
        115,
        106,
        105,
        0,
        0,
        0,
        0,
        4,
        0,
        0,
        0,
        0,
        1,
        2,
        1,
        3,
        1,
        34,
        1,
        0,
        0,
        0,
        0,
        0,
        0,
        0,
        0,
        3,
        0,
        0,
        0,
        7,
        87,
        110,
        105,
        111,
        115,
        101,
        107,
        8,
        83,
        108,
        111,
        119,
        110,
        105,
        107,
        105,
        11,
        83,
        108,
        111,
        119,
        110,
        105,
        107,
        105,
        79,
        108,
        100,
        0,
        0,
        0,
        0};
}
