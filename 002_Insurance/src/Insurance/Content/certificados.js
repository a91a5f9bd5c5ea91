// Certificados: llena las listas de clientes y aseguradoras con las acciones JSON, guarda y cancela.
function post(url, data) {
    return fetch(url, { method: 'POST', body: data instanceof FormData ? data : new URLSearchParams(data) })
        .then(function (r) { return r.json(); });
}
function options(items, value, text, selected) {
    return '<option value=""></option>' + items.map(function (i) {
        return '<option value="' + i[value] + '"' + (String(i[value]) === String(selected) ? ' selected' : '') + '>' + i[text] + '</option>';
    }).join('');
}
function fillClients(associate, client, selected) {
    return post('/Certificados/GetClient', { associateId: associate.value, idClient: selected || '' })
        .then(function (r) { client.innerHTML = options(r.Data, 'idClient', 'NameClient', r.idClient); });
}
function fillInsurers(client, insurer, selected) {
    return post('/Certificados/GetAseguradora', { clientId: client.value })
        .then(function (r) { insurer.innerHTML = options(r.Data, 'idInsurer', 'NameInsurer', selected); });
}
function saveCertificate(form) {
    post(form.action, new FormData(form)).then(function (r) {
        alert(r.Msg);
        if (r.Flag) location = '/Certificados/GetCertificados';
    });
    return false;
}
function cancelCertificate(id) {
    post('/Certificados/UpdateCertificate', { idCertificate: id, status: 3 }).then(function (r) { alert(r.Msg); location.reload(); });
}
