// Funkcje pomocnicze.

function przytnij(s) {
    return (s || '').replace(/^\s+|\s+$/g, '');
}
