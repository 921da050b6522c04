// Calendar.setup({ inputField: pole lub jego id, ifFormat: '%d.%m.%Y', button: element lub id }):
// otwiera kalendarz przy przycisku; wybrana data trafia do pola i wywołuje jego onchange.
Calendar.setup = function (params) {
    var input = typeof params.inputField === 'string' ? document.getElementById(params.inputField) : params.inputField;
    var button = typeof params.button === 'string' ? document.getElementById(params.button) : (params.button || input);
    var format = params.ifFormat || '%d.%m.%Y';
    if (!input) {
        return null;
    }
    var cal = new Calendar(function (date) {
        input.value = Calendar.printDate(date, format);
        if (input.onchange) {
            input.onchange();
        }
    });
    cal.create();
    cal.setDate(Calendar.parseDate(input.value, format));
    cal.showAtElement(button);
    return cal;
};
