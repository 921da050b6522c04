// Pomoc kontekstowa pól (HelpControl): treść przychodzi przez wywołanie zwrotne CallBackHelp.

function pokazPomoc(id) {
    CallBackHelp('Help' + id, id);
    return false;
}

function elementPomocy(klasa) {
    return document.querySelector('.csh .' + klasa);
}

// Odbiera wynik Generator.RaiseCallbackEvent: "pomoc#<treść>" albo "not found".
function JavaScriptCallBackHelp(result, context) {
    var okno = document.querySelector('.csh');
    if (!okno) {
        return;
    }
    var tresc = elementPomocy('csh_description');
    if (result && result.indexOf('pomoc#') === 0) {
        tresc.innerHTML = result.substring(6);
    } else {
        tresc.innerHTML = 'Brak pomocy dla pola.';
    }
    elementPomocy('csh_title').innerHTML = 'Pomoc';
    okno.setAttribute('data-pole', context || '');
    okno.style.display = 'block';
}

function ukryjPomoc() {
    var okno = document.querySelector('.csh');
    if (okno) {
        okno.style.display = 'none';
    }
}
