// Fills each table of the logs page that names a JSON source: a header of its columns, then a row
// an entry. The empty entries that pad a list to 10 rows show as empty rows.
document.querySelectorAll("table[data-source]").forEach(function (table) {
    var columns = table.getAttribute("data-columns").split(",");
    var header = table.insertRow();
    columns.forEach(function (column) {
        header.appendChild(document.createElement("th")).textContent = column;
    });

    fetch(table.getAttribute("data-source"))
        .then(function (response) { return response.json(); })
        .then(function (entries) {
            entries.forEach(function (entry) {
                var row = table.insertRow();
                columns.forEach(function (column) {
                    row.insertCell().textContent = entry[column] || "";
                });
            });
        });
});
