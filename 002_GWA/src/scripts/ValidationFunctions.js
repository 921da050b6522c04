// Sprawdzanie wartości pól i potwierdzenia przeliczeń budżetu.

function sprawdzLiczbe(el, calkowita) {
    var v = przytnij(el.value).replace(/\s/g, '').replace(',', '.');
    var ok = v === '' || (calkowita ? /^\d+$/.test(v) : /^-?\d+(\.\d{1,2})?$/.test(v));
    el.className = el.className.replace(/ ?blad/g, '') + (ok ? '' : ' blad');
    if (!ok) {
        alert(calkowita ? 'Pole musi zawierać liczbę całkowitą.' : 'Pole musi zawierać kwotę (np. 1234.56).');
    }
    gwaPrzelicz = gwaPrzelicz || ok;
    return ok;
}

// okres: data okresu realizacji projektu, od której zależą lata budżetu i harmonogramu.
function sprawdzDate(el, okres) {
    var v = przytnij(el.value);
    var ok = v === '' || /^\d\d\.\d\d\.(19|20)\d\d$/.test(v);
    el.className = el.className.replace(/ ?blad/g, '') + (ok ? '' : ' blad');
    if (!ok) {
        alert('Data musi mieć postać dd.mm.rrrr.');
    }
    gwaDatyZmienione = gwaDatyZmienione || (ok && okres === true);
    return ok;
}

// Przeliczenie budżetu (WyliczanieBudzetu); serwer rejestruje to wywołanie w odpowiedzi, więc
// polecenie idzie po jej zakończeniu.
function calculateBudget(ref) {
    setTimeout(function () { sendCommand('', 'WyliczanieBudzetu'); }, 0);
}

function potwierdzeniePrzeliczeniaSzczegolowegoBudzetu() {
    if (confirm('Koszty ogółem zmalały poniżej 2 mln zł. Przeliczyć szczegółowy budżet projektu?')) {
        sendCommand('', 'WyliczanieSzczegolowegoBudzetu');
    }
}

function confirmValidation63_73_95(ref) {
    if (confirm('Wartość projektu w działaniach 6.3, 7.3 i 9.5 nie może przekroczyć 50 000 zł. Czy mimo to przeliczyć budżet?')) {
        calculateBudget(ref);
    }
}
