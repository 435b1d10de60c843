// Puts PelnoTo's sample data into Azurite once it answers: container pelnoto (customers.csv, SKU.csv) and the
// container mylaysorders for the order captures, both read by a plain GET.
const { BlobServiceClient } = require('@azure/storage-blob');

const service = BlobServiceClient.fromConnectionString('UseDevelopmentStorage=true');

(async () => {
  for (let tries = 0; ; tries++) {
    try {
      await service.getProperties();
      break;
    } catch (e) {
      if (tries === 50) throw e;
      await new Promise(resolve => setTimeout(resolve, 200));
    }
  }
  for (const name of ['pelnoto', 'mylaysorders'])
    await service.getContainerClient(name).createIfNotExists({ access: 'blob' });
  for (const file of ['customers.csv', 'SKU.csv'])
    await service.getContainerClient('pelnoto').getBlockBlobClient(file).uploadFile('src/data/' + file);
})();
