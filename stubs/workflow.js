// The order workflow stand-in: takes the POST that OrderConfirmation sends on 127.0.0.1, prints each order and
// appends it to stubs/orders.log; a GET answers the orders recorded so far.
const http = require('http');
const fs = require('fs');

const log = __dirname + '/orders.log';

http.createServer((req, res) => {
  if (req.method !== 'POST') return res.end(fs.existsSync(log) ? fs.readFileSync(log) : '');
  let body = '';
  req.on('data', chunk => body += chunk).on('end', () => {
    const order = JSON.stringify(JSON.parse(body));
    console.log('order received: ' + order);
    fs.appendFileSync(log, order + '\n');
    res.statusCode = 202;
    res.end();
  });
}).listen(process.env.WORKFLOW_PORT || 7080, '127.0.0.1');
