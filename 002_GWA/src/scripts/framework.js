// Wymiana danych z serwerem: pola formularza, wywołania metod silnika i polecenia txtAdd.

// Dopisywane przez stronę do onchange/onkeyup każdego pola wniosku. Pola wniosku leżą w formularzu,
// więc każde wysłanie formularza zabiera ich bieżące wartości: nie ma czego zbierać.
function RegisterToSend(el) {
    return true;
}

// Pola ukryte dołączane tylko do najbliższego wysłania formularza.
var gwaPolaJednorazowe = [];

function dodajPoleJednorazowe(name, value) {
    var f = document.forms[0];
    var el = document.createElement('input');
    el.type = 'hidden';
    el.name = name;
    el.value = value;
    f.appendChild(el);
    gwaPolaJednorazowe.push(el);
}

// Wywołanie metody silnika oznaczonej [ClientVisibleMethod] (po naniesieniu wartości pól);
// parametry są rozdzielane znakiem #. Wywołanie jest wysyłane przez doPost().
function InvokeMethod(name) {
    dodajWywolanie('@', arguments);
}

// Jak InvokeMethod, ale metoda jest wołana od razu, przed poleceniem txtAdd (prefiks @@).
function InvokeMethodNow(name) {
    dodajWywolanie('@@', arguments);
}

// args: nazwa metody, potem jej parametry.
function dodajWywolanie(prefiks, args) {
    var parametry = Array.prototype.slice.call(args, 1);
    dodajPoleJednorazowe(prefiks + args[0], parametry.length > 0 ? parametry.join('#') + '#' : '');
}

// Zmieniono kwotę lub liczbę: najbliższe wysłanie przelicza wniosek (po naniesieniu wartości pól).
var gwaPrzelicz = false;

// Wysyła formularz (w tle, przez UpdatePanel1); target to kontrolka, która wywołuje zdarzenie.
function doPost(target) {
    if (gwaPrzelicz) {
        gwaPrzelicz = false;
        InvokeMethod('WyliczKosztyOgolem');
    }
    __doPostBack(target || 'hfActiveDiv', '');
    while (gwaPolaJednorazowe.length > 0) {
        var el = gwaPolaJednorazowe.pop();
        el.parentNode.removeChild(el);
    }
}

// Polecenie dla strony (Generator.Page_Load): add = XPath elementu, mod = rodzaj polecenia,
// col = guid / nazwa atrybutu, rows = liczba wierszy / pozycja; rows = "command" ustawia atrybut col = mod
// na elementach add.
function sendCommand(add, mod, col, rows) {
    $('txtAdd').value = add || '';
    $('txtAddMod').value = mod || '';
    $('txtAddCol').value = col || '';
    $('txtNumRows').value = (rows === undefined || rows === null) ? '' : String(rows);
    doPost('txtAdd');
}
