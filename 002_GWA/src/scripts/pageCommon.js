// Wspólne funkcje strony generatora.

function $(id) {
    return document.getElementById(id);
}

// Ustawia kursor w polu o podanym id lub nazwie.
function setFocus(name) {
    var el = document.getElementById(name) || document.getElementsByName(name)[0];
    if (el && el.focus) {
        el.focus();
        return true;
    }
    return false;
}

function pokazKomunikat(html) {
    var k = $('gwaKomunikat');
    if (!k) {
        return;
    }
    k.innerHTML = html || '';
    k.style.display = html ? 'block' : 'none';
}

// Po każdym wyświetleniu strony (także po odświeżeniu UpdatePanel1).
function poWyswietleniu() {
    var blad = $('hfBlad') ? $('hfBlad').value : '';
    var obiekt = $('hfBladObjekt') ? $('hfBladObjekt').value : '';
    pokazKomunikat(blad);
    if (obiekt && obiekt !== 'OK') {
        var el = document.getElementById(obiekt);
        if (el) {
            el.className += ' blad';
            setFocus(obiekt);
        }
    }
    ustawTimeout();
}

function poZapytaniu(sender, args) {
    if (args.get_error()) {
        pokazKomunikat('Wystąpił błąd podczas przetwarzania wniosku: ' + args.get_error().message);
        args.set_errorHandled(true);
        gwaNastepnyPrzycisk = null;
    }
    poWyswietleniu();
    wyslijNastepnyPrzycisk();
}

window.addEventListener('load', function () {
    if (typeof Sys !== 'undefined' && Sys.WebForms) {
        Sys.WebForms.PageRequestManager.getInstance().add_endRequest(poZapytaniu);
    }
    poWyswietleniu();
});
